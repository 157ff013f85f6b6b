/*
 * Request to place a delivery for a shop order. Unlike the SIM request it carries its own amount,
 * a phone number that replaces the client's when set, and a list of items; AssociatedOrderId may
 * be null, in which case the order's own id is used.
 */
using System;
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OTOModels.DTO;

namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class ShopPlaceDeliveryOrderRequest
    {
        public int PaymentId { get; set; }
        public int ClientId { get; set; }
        public string AssociatedOrderId { get; set; }
        public decimal Amount { get; set; }
        public string PhoneNumber { get; set; }
        public string ShippingNotes { get; set; }
        public DateTime? DeliverySlotFrom { get; set; }
        public DateTime? DeliverySlotTo { get; set; }
        public OTOCustomer Customer { get; set; }
        public IEnumerable<PurchaseDetailsDTO> BoughtItems { get; set; }
    }
}
