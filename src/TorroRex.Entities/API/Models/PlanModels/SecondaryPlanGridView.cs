using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.PlanModels
{
    public class SecondaryPlanGridView
    {
        public string OfferingId { get; set; }
        public string OfferingName { get; set; }
        public PlanType PlanType { get; set; }
        public decimal Price { get; set; }
    }
}
