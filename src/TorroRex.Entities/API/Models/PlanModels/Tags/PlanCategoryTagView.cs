namespace TorroRex.Entities.API.Models.PlanModels.Tags
{
    public class PlanCategoryTagView
    {
    }
}
