using System;

namespace TorroRex.Entities.Database.Models
{
    public class DeliveryOrderDetails
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public string ShippingNotes { get; set; }
        public DateTime? DeliverySlotFrom { get; set; }
        public DateTime? DeliverySlotTo { get; set; }
    }
}
