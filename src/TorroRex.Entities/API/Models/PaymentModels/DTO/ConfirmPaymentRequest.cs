/*
 * Pairs an internal payment id with a merchant transaction id string.
 */
namespace TorroRex.Entities.API.Models.PaymentModels.DTO
{
    public class ConfirmPaymentRequest
    {
        public int PaymentId { get; set; }
        public string MerchantTransactionId { get; set; }
    }
}
