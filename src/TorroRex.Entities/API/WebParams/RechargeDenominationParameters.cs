/*
 * Recharge denomination query with an optional decimal amount filter.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class RechargeDenominationParameters : WebParameters
    {
        public decimal? Denomination { get; set; }
    }
}
