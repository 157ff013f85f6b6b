/*
 * Roaming tariff query filtering by optional country and operator ids.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class RoamingTariffParameters : WebParameters
    {
        public int? CountryId { get; set; }
        public int? OperatorId { get; set; }
    }
}
