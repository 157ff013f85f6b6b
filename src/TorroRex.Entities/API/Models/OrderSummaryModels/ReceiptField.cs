/*
 * Holds a named price line; Title is a read-only alias that always returns Name.
 */
namespace TorroRex.Entities.API.Models.OrderSummaryModels
{
    public class ReceiptField
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        public string Title => Name;

        public ReceiptField(string name, decimal price)
        {
            Name = name;
            Price = price;
        }
    }
}
