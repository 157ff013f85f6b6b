/*
 * Tracks one payment for a client: its amount, method, system and entity type, its status, the
 * reference and checkout, payment and job ids that go with it, and the request and transaction
 * outcomes as text.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Payment
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Email { get; set; }
        public string Msisdn { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public PaymentStatus Status { get; set; }
        public string MerchantReference { get; set; }
        public string AssociatedOrderId { get; set; }
        public decimal Amount { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public PaymentSystemType PaymentSystemType { get; set; }
        public HyperPayEntityType EntityType { get; set; }
        public string CheckoutId { get; set; }
        public string PaymentId { get; set; }
        public string JobId { get; set; }
        /// <summary>
        /// Starts at 0 on a new row; nothing in this type increments it.
        /// </summary>
        public int CheckStatusTrialCount { get; set; }
        public string RequestStatus { get; set; }
        public string RequestMessage { get; set; }
        public string TransactionStatus { get; set; }
        public string TransactionMessage { get; set; }
        /// <summary>
        /// A nullable id of another payment row, null for a payment with no parent.
        /// </summary>
        public int? ParentPaymentId { get; set; }
        /// <summary>
        /// A bare int, unlike the enum-typed Status, so its values carry no names in this type.
        /// </summary>
        public int PaymentFlowStatus { get; set; }
        public int? RecurringPaymentId { get; set; }
    }
}
