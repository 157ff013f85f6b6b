/*
 * Hero package totals, with every member taken from TotalsBase unchanged.
 */
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class HeroPackageTotals : TotalsBase
    {
    }
}
