/*
 * Confirmation result made of the payment status enum, the associated order id and the payment id.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class ConfirmHyperPayResponse
    {
        public PaymentStatus Status { get; set; }
        public string AssociatedOrderId { get; set; }
        public string PaymentId { get; set; }
    }
}
