/*
 * Carries a secondary plan's details as one string.
 */
namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class SecondaryPlanDetailsDto
    {
        public string SecondaryPlanDetails { get; set; }
    }
}
