/*
 * Carries a product's name, SKU and decimal price as plain settable properties.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class OTOProduct
    {
        public string Name { get; set; }
        public string Sku { get; set; }
        public decimal Price { get; set; }
    }
}
