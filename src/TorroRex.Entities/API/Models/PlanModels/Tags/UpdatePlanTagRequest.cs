/*
 * Reuses the create-tag fields and adds the Id of the tag to update.
 */
namespace TorroRex.Entities.API.Models.PlanModels.Tags
{
    public class UpdatePlanTagRequest : CreatePlanTagRequest
    {
        public int Id { get; set; }
    }
}
