/*
 * Gives a product one shape whether it comes from a stored Product or from an OTOProduct. The
 * Product constructor copies every scalar field but leaves both image lists null. The OTOProduct
 * constructor fills only the name, price, SKU and barcode, so titles, descriptions, cover photo
 * and images stay null and Id stays 0.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OTOModels.ResponseModels;
using TorroRex.Entities.API.Models.ProductModels;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.Base
{
    public class ProductDTO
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
        public IEnumerable<ImageDTO> ArabicImages { get; set; }
        public IEnumerable<ImageDTO> EnglishImages { get; set; }

        /// <summary>
        /// Empty constructor for serializers and for callers that set the properties themselves.
        /// </summary>
        public ProductDTO()
        {
        }

        /// <summary>
        /// ArabicImages and EnglishImages are not set here; a caller that needs them must assign
        /// them after construction.
        /// </summary>
        public ProductDTO(Product product)
        {
            Id = product.Id;
            Name = product.Name;
            TitleEN = product.TitleEN;
            TitleAR = product.TitleAR;
            DescriptionEN = product.DescriptionEN;
            DescriptionAR = product.DescriptionAR;
            IsFeatured = product.IsFeatured;
            Price = product.Price;
            Barcode = product.Barcode;
            SKU = product.SKU;
            CoverPhotoUrl = product.CoverPhotoUrl;
        }

        // OTO keys its products by their barcode, which it calls the SKU.
        public ProductDTO(OTOProduct product)
        {
            Name = product.Name;
            SKU = product.Sku;
            Barcode = product.Sku;
            Price = product.Price;
        }
    }
}
