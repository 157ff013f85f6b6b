/*
 * Bundles a shop order's id, taken from the OtoOrder, with an address, client name, amount and
 * purchase list supplied by the caller. Purchases keeps the given IEnumerable as is, so a lazy
 * LINQ query passed in runs again on every enumeration, such as during serialization.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OrderModels
{
    public class ShopOrderDetails
    {
        public string OrderId { get; set; }
        public AddressDto Address { get; set; }
        public string ClientName { get; set; }
        public decimal Amount { get; set; }
        public IEnumerable<PurchaseDetailsDTO> Purchases { get; set; }

        public ShopOrderDetails(OtoOrder order, AddressDto address, string clientName, decimal amount, IEnumerable<PurchaseDetailsDTO> purchases)
        {
            OrderId = order.OtoOrderId;
            Address = address;
            ClientName = clientName;
            Amount = amount;
            Purchases = purchases;
        }
    }
}
