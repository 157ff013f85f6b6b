namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class UpdatePlanCategoryRequest
    {
    }
}
