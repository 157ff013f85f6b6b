/*
 * Reports the outcome of moving a subscriber to a new primary plan: the old and new plans, the
 * change status, how many SIMs were deactivated, an extra-SIM flag and a message.
 */
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ChangePrimaryOfferingResponse
{
    public class SubscriptionInNewPlanResponse
    {
        public PrimaryPlanMobile OldPlan { get; set; }
        public PrimaryPlanMobile NewPlan { get; set; }
        public ChangePlanStatus ChangePlanStatus { get; set; }
        public int DeactivatedSimCount { get; set; }
        public bool HasExtraSim { get; set; }
        public string Message { get; set; }
    }
}
