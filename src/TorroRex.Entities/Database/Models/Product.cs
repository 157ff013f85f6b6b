/*
 * A product with a name, English and Arabic titles and descriptions, a featured flag, a price,
 * barcode, SKU, cover photo URL and an IsDeleted flag.
 */
namespace TorroRex.Entities.Database.Models
{
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public bool IsFeatured { get; set; }
        public decimal Price { get; set; }
        public string Barcode { get; set; }
        public string SKU { get; set; }
        public string CoverPhotoUrl { get; set; }
        public bool IsDeleted { get; set; }
    }
}
