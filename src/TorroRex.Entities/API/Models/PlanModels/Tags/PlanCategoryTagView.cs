/*
 * Links a tag to a plan category by their ids, with English and Arabic names.
 */
namespace TorroRex.Entities.API.Models.PlanModels.Tags
{
    public class PlanCategoryTagView
    {
        public int PlanCategoryTagId { get; set; }
        public int TagId { get; set; }
        public int PlanCategoryId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}
