/*
 * Wraps one AddonsMobile as the Plan of a response, keeping the given reference.
 */
using TorroRex.Entities.API.Models.PlanModels.Mobile;

namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class SecondaryPlanResponse
    {
        public AddonsMobile Plan { get; set; }

        public SecondaryPlanResponse(AddonsMobile plan)
        {
            Plan = plan;
        }
    }
}
