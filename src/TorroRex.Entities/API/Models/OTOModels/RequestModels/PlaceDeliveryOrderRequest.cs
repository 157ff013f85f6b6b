/*
 * Request to place a delivery for a SIM order; CreateOrderRequest treats a missing BoughtItem as
 * one unit at price 0 and reads PickUpLocationCode only for store pick-up.
 */
using System;

namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class PlaceDeliveryOrderRequest
    {
        public int PaymentId { get; set; }
        public int ClientId { get; set; }
        public string AssociatedOrderId { get; set; }
        public string ShippingNotes { get; set; }
        public DateTime? DeliverySlotFrom { get; set; }
        public DateTime? DeliverySlotTo { get; set; }
        public OTOCustomer Customer { get; set; }
        public PurchasedItem BoughtItem { get; set; }
        public string PickUpLocationCode { get; set; }
    }
}
