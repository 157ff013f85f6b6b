/*
 * Summarizes a product with only id, cover photo URL, price, title and featured flag.
 */
namespace TorroRex.Entities.API.Models.ProductModels
{
    public class ProductView
    {
        public int Id { get; set; }
        public string CoverPhotoUrl { get; set; }
        public decimal Price { get; set; }
        public string Title { get; set; }
        public bool IsFeatured { get; set; }
    }
}
