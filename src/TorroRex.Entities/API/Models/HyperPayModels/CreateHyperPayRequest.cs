/*
 * Payment creation input made of an associated order id, amount, payment method, entity type and a
 * nullable commitment id.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class CreateHyperPayRequest
    {
        public string AssociatedOrderId { get; set; }
        public decimal Amount { get; set; }
        public int? CommitmentId { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public HyperPayEntityType EntityType { get; set; }
    }
}
