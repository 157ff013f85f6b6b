/*
 * Reuses the shared totals shape for recharge denomination listings without adding fields.
 */
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Entities.API.Models.RechargeDenominationModels.DTO
{
    public class RechargeDenominationTotals : TotalsBase
    {
    }
}
