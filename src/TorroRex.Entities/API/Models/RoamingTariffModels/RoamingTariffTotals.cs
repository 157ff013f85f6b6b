/*
 * Reuses the shared totals shape for roaming tariff listings without adding fields.
 */
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class RoamingTariffTotals : TotalsBase
    {

    }
}
