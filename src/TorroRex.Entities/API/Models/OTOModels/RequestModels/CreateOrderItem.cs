/*
 * One line of an order to create: SKU, display name, quantity and unit price.
 */
namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class CreateOrderItem
    {
        public string Sku { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
    }
}
