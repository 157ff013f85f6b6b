/*
 * View of a shop order: both order ids, the purchased items, the client's name and the shipping
 * address; the purchases sequence is stored by reference, so a lazy query runs again each time it
 * is enumerated.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class ShopOrderView
    {
        public int OrderId { get; set; }
        public string OtoOrderId { get; set; }
        public IEnumerable<PurchaseDetailsDTO> Purchases { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public OTOCustomer ShippingAddress { get; set; }

        public ShopOrderView(OtoOrder order, IEnumerable<PurchaseDetailsDTO> purchases, Client client, OTOCustomer shippingAddress)
        {
            OrderId = order.Id;
            OtoOrderId = order.OtoOrderId;
            Purchases = purchases;
            // A null client leaves FirstName and LastName null, but the order itself must not be
            // null.
            FirstName = client?.FirstName;
            LastName = client?.LastName;
            ShippingAddress = shippingAddress;
        }
    }
}
