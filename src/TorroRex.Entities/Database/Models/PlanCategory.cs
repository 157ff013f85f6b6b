/*
 * A plan category with Arabic and English names, plus an optional image id and an image URL for
 * each language.
 */
namespace TorroRex.Entities.Database.Models
{
    public class PlanCategory
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int? ImageIdEN { get; set; }
        public int? ImageIdAR { get; set; }
        public string ImageUrlEN { get; set; }
        public string ImageUrlAR { get; set; }
    }
}
