/*
 * Store counts, with every member inherited from TotalsBase.
 */
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class StoreTotals : TotalsBase
    {
    }
}
