/*
 * Describes one invoice line like Item does, but with a single name only.
 */
namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class ItemDto
    {
        public string ItemName { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VAT { get; set; }
    }
}
