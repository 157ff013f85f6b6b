/*
 * Wraps one PrimaryPlanMobile as the Plan of a response, keeping the given reference.
 */
using TorroRex.Entities.API.Models.PlanModels.Mobile;

namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class PrimaryPlanResponse
    {
        public PrimaryPlanMobile Plan { get; set; }

        public PrimaryPlanResponse(PrimaryPlanMobile plan)
        {
            Plan = plan;
        }
    }
}
