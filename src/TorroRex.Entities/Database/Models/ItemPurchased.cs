/*
 * Line item of a sales transaction, with names, quantity, unit price, total and VAT.
 */
using TorroRex.Entities.API.Models.SalesAppModels;

namespace TorroRex.Entities.Database.Models
{
    public class ItemPurchased
    {
        public int Id { get; set; }
        public int TransactionId { get; set; }
        public string ItemName { get; set; }
        public string ItemNameAr { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VAT { get; set; }

        public ItemPurchased()
        {
        }

        /// <summary>
        /// Copies every value from the item as it is. TotalAmount and VAT are not worked out from
        /// Quantity and UnitPrice, so an item with quantity 2 and unit price 5 keeps whatever total
        /// it carried.
        /// </summary>
        public ItemPurchased(int transactionId, Item item)
        {
            TransactionId = transactionId;
            ItemName = item.ItemName;
            ItemNameAr = item.ItemNameAr;
            Quantity = item.Quantity;
            UnitPrice = item.UnitPrice;
            TotalAmount = item.TotalAmount;
            VAT = item.VAT;
        }
    }
}
