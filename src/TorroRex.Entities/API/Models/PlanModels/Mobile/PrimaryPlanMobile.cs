using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    public class PrimaryPlanMobile
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public bool IsCurrentPlan { get; set; }

        public PrimaryPlanMobile()
        {
        }

        public PrimaryPlanMobile(PrimaryPlan plan, ServiceLanguage language, bool isCurrentPlan)
        {
            Id = plan?.Id ?? 0;
            OfferingId = plan?.OfferingId;
            Name = language == ServiceLanguage.Arabic ? plan?.NameAR : plan?.NameEN;
            Price = plan?.Price ?? 0;
            PaymentType = plan?.PaymentType ?? PaymentType.Prepaid;
            IsHybrid = plan?.IsHybrid ?? false;
            IsCurrentPlan = isCurrentPlan;
        }
    }
}
