/*
 * Projects a Payment entity into a full record: id, client id, amount, status, method, merchant
 * reference, associated order id and creation date. Unlike PaymentDetailsDTO it carries the
 * client, order and date fields and omits the PaymentId string, so the two views are not
 * interchangeable.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PaymentModels.Requests
{
    public class PaymentDTO
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public decimal Amount { get; set; }
        public PaymentStatus Status { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public string MerchantReference { get; set; }
        public string AssociatedOrderId { get; set; }
        public DateTime CreatedDate { get; set; }

        public PaymentDTO(Payment payment)
        {
            Id = payment.Id;
            ClientId = payment.ClientId;
            Amount = payment.Amount;
            Status = payment.Status;
            PaymentMethod = payment.PaymentMethod;
            MerchantReference = payment.MerchantReference;
            AssociatedOrderId = payment.AssociatedOrderId;
            CreatedDate = payment.CreatedDate;
        }
    }
}
