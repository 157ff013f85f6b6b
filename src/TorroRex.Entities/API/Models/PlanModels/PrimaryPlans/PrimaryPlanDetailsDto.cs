/*
 * Carries a primary plan's details as one string.
 */
namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class PrimaryPlanDetailsDto
    {
        public string PrimaryPlanDetails { get; set; }
    }
}
