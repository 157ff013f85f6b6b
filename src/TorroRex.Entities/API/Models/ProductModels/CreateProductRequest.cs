/*
 * Carries a new product's name, bilingual title and description, featured flag, price, barcode,
 * SKU, and one list of image ids per language; UpdateProductRequest adds the Id.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.ProductModels
{
    public class CreateProductRequest
    {
        public string Name { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public bool IsFeatured { get; set; }
        public decimal Price { get; set; }
        public string Barcode { get; set; }
        public string SKU { get; set; }
        public IEnumerable<int> EnglishImageIds { get; set; }
        public IEnumerable<int> ArabicImageIds { get; set; }
    }
}
