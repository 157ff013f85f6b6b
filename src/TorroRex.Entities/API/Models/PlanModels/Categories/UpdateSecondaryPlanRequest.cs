/*
 * Adds the Id of the secondary plan to update to the create fields.
 */
namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class UpdateSecondaryPlanRequest : CreateSecondaryPlanRequest
    {
        public int Id { get; set; }
    }
}
