/*
 * Shop order input: cart lines plus an optional saved shipping address id.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class CreateShopOrderModel
    {
        public List<CartItem> Purchases { get; set; }
        public int? ShippingAddressId { get; set; }
    }
}
