/*
 * Projects a Payment entity into a view of its id, amount, status, method, merchant reference and
 * PaymentId string. Id is the numeric entity key while PaymentId is a separate string copied from
 * Payment.PaymentId; client, order and date fields are left out.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PaymentModels.DTO
{
    public class PaymentDetailsDTO
    {
        public int Id { get; set; }
        public decimal Amount { get; set; }
        public PaymentStatus Status { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public string MerchantReference { get; set; }
        public string PaymentId { get; set; }

        public PaymentDetailsDTO(Payment payment)
        {
            Id = payment.Id;
            Amount = payment.Amount;
            Status = payment.Status;
            PaymentMethod = payment.PaymentMethod;
            MerchantReference = payment.MerchantReference;
            PaymentId = payment.PaymentId;
        }
    }
}
