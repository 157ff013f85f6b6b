/*
 * Store type counts, with all members inherited from TotalsBase.
 */
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Entities.API.Models.StoreTypeModels
{
    public class StoreTypeTotals : TotalsBase
    {
    }
}
