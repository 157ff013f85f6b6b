/*
 * Tag counts, with every member inherited from TotalsBase.
 */
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagTotals : TotalsBase
    {
    }
}
