/*
 * One extra SIM line added to a delivery order: name, SKU, quantity and unit price.
 */
namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class RequestExtraSimItem
    {
        public string Name { get; set; }
        public string Sku { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
    }
}
