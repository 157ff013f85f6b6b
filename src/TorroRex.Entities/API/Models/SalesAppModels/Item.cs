/*
 * Describes one invoice line: quantity, English and Arabic names, unit price, line total and VAT.
 */
namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class Item
    {
        public int Quantity { get; set; }
        public string ItemName { get; set; }
        public string ItemNameAr { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VAT { get; set; }
    }
}
