using System;
using TorroRex.Entities.API.Models.OTOModels.DTO;

namespace TorroRex.Entities.Database.Models
{
    public class DeliveryOrderDetails
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public string ShippingNotes { get; set; }
        public DateTime? DeliverySlotFrom { get; set; }
        public DateTime? DeliverySlotTo { get; set; }

        public DeliveryOrderDetails()
        {
        }

        public DeliveryOrderDetails(int orderId, CreatePortInOrderModel order)
        {
            OrderId = orderId;
            ShippingNotes = order.Details.ShippingNotes;
            DeliverySlotFrom = order.Details.DeliverySlotFrom;
            DeliverySlotTo = order.Details.DeliverySlotTo;
        }
    }
}
