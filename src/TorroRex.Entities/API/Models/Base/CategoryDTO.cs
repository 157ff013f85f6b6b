/*
 * Carries a category's id and name and, for English and for Arabic, an optional image id and that
 * image's URL.
 */
namespace TorroRex.Entities.API.Models.Base
{
    public class CategoryDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ImageIdEN { get; set; }
        public int? ImageIdAR { get; set; }
        public string ImageUrlEN { get; set; }
        public string ImageUrlAR { get; set; }
    }
}
