/*
 * Adds the Id of the primary plan to update to the create fields.
 */
namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class UpdatePrimaryPlanRequest : CreatePrimaryPlanRequest
    {
        public int Id { get; set; }
    }
}
