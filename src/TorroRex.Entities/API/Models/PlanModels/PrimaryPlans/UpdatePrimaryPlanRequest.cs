namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class UpdatePrimaryPlanRequest
    {
    }
}
