/*
 * Carries an optional payment type plus data-plan and eSIM flags for onboarding primary plans.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class OnBoardingPrimaryPlanRequest
    {
        public PaymentType? PaymentType { get; set; }
        public bool IsDataPlan { get; set; }
        public bool HasESim { get; set; }
    }
}
