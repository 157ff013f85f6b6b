/*
 * Delivery details for an order: shipping notes and an optional delivery time window. Each public
 * constructor takes one kind of order model and passes that model's Details to a private
 * constructor. The private constructor copies the notes and slot times and uses the orderId
 * argument for OrderId, so all four order kinds yield the same shape.
 */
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

        /// <summary>
        /// Leaves every field at its default value: Id and OrderId are 0 and the other fields are
        /// null.
        /// </summary>
        public DeliveryOrderDetails()
        {
        }

        public DeliveryOrderDetails(int orderId, CreatePortInOrderModel order) : this(orderId, order.Details)
        {
        }

        public DeliveryOrderDetails(int orderId, CreateDeliveryOrderModel order) : this(orderId, order.Details)
        {
        }

        public DeliveryOrderDetails(int orderId, CreateExtraSimOrderModel order) : this(orderId, order.Details)
        {
        }

        public DeliveryOrderDetails(int orderId, CreateSimReplacmentModel order) : this(orderId, order.Details)
        {
        }

        /// <summary>
        /// Copies only the notes and the slot bounds; Id stays 0 and OrderId comes from the
        /// argument. A null details object throws NullReferenceException.
        /// </summary>
        private DeliveryOrderDetails(int orderId, DeliveryOrderDetails details)
        {
            OrderId = orderId;
            ShippingNotes = details.ShippingNotes;
            DeliverySlotFrom = details.DeliverySlotFrom;
            DeliverySlotTo = details.DeliverySlotTo;
        }
    }
}
