/*
 * Adds the Id of the category to update to the create fields.
 */
namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class UpdatePlanCategoryRequest : CreatePlanCategoryRequest
    {
        public int Id { get; set; }
    }
}
