/*
 * One line of an order: the product, its quantity and a SubTotalPrice that is stored as given, not
 * computed here.
 */
namespace TorroRex.Entities.Database.Models
{
    public class Purchase
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
        public decimal SubTotalPrice { get; set; }
    }
}
