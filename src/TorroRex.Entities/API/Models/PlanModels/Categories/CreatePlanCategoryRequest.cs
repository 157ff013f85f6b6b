/*
 * Carries English and Arabic category names and optional per-language image ids.
 */
namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class CreatePlanCategoryRequest
    {
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int? ImageIdEN { get; set; }
        public int? ImageIdAR { get; set; }
    }
}
