/*
 * One purchased shop item: descriptive text, unit price and quantity, a SubTotalPrice set by the
 * caller, product codes and a cover image URL; CreateOrderRequest.FromShop reads SKU, Name or
 * Title, Quantity and Price from it.
 */
namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class PurchaseDetailsDTO
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public decimal SubTotalPrice { get; set; }
        public string SKU { get; set; }
        public string Barcode { get; set; }
        public string CoverPhotoUrl { get; set; }
    }
}
