/*
 * Copies a PlanCategory's id, English and Arabic names, image ids and image URLs into a flat
 * object, keeping both languages instead of picking one.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class PlanCategoryDTO
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int? ImageIdEN { get; set; }
        public int? ImageIdAR { get; set; }
        public string ImageUrlEN { get; set; }
        public string ImageUrlAR { get; set; }

        /// <summary>
        /// category is read with no null check, so a null category throws; image ids stay null when
        /// the category has none.
        /// </summary>
        public PlanCategoryDTO(PlanCategory category)
        {
            Id = category.Id;
            NameEN = category.NameEN;
            NameAR = category.NameAR;
            ImageIdEN = category.ImageIdEN;
            ImageIdAR = category.ImageIdAR;
            ImageUrlEN = category.ImageUrlEN;
            ImageUrlAR = category.ImageUrlAR;
        }
    }
}
