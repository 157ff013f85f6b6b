/*
 * One cart line: a product id and how many units of it.
 */
namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class CartItem
    {
        public int ProductId { get; set; }
        public int Quantity { get; set; }
    }
}
