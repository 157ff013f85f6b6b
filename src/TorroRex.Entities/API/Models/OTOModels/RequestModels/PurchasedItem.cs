/*
 * Unit price and quantity of the bought item; the constructor requires both.
 */
namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class PurchasedItem
    {
        public decimal Price { get; set; }
        public int Quantity { get; set; }

        public PurchasedItem(decimal price, int quantity)
        {
            Price = price;
            Quantity = quantity;
        }
    }
}
