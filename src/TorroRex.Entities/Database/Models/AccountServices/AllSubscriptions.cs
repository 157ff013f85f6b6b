/*
 * Groups two balance-and-free-unit results, one for purchased supplementary offerings and one for
 * primary usage, together with the primary plan's name.
 */
namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class AllSubscriptions
    {
        public TorroRex.Entities.API.Models.HuaweiModels.AccountBalanceAndFreeUnitDTO PurchasedSupplementary { get; set; }
        public TorroRex.Entities.API.Models.HuaweiModels.AccountBalanceAndFreeUnitDTO PrimaryUsage { get; set; }
        public string PrimaryPlanName { get; set; }
    }
}
