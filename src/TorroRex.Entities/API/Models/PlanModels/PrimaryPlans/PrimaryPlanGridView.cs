using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class PrimaryPlanGridView
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public string SecondaryPlanOfferingId { get; set; }

        public PrimaryPlanGridView(PrimaryPlan plan)
        {
            Id = plan?.Id ?? 0;
            OfferingId = plan?.OfferingId;
            NameEN = plan?.NameEN;
            NameAR = plan?.NameAR;
            PaymentType = plan?.PaymentType ?? PaymentType.Unknown;
            IsHybrid = plan?.IsHybrid ?? false;
            SecondaryPlanOfferingId = plan?.SecondaryPlanOfferingId;
            Price = plan?.Price ?? 0;
        }

        public decimal Price { get; set; }
        public bool IsZeroPackage => Price == decimal.Zero;
    }
}
