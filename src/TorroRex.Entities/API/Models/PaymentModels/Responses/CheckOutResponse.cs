/*
 * Returns a created payment's id, merchant reference, email and checkout id, all set by one
 * constructor; InitialPaymentResponse extends it with a recurring payment id.
 */
namespace TorroRex.Entities.API.Models.PaymentModels.Responses
{
    public class CheckOutResponse
    {
        public int PaymentId { get; set; }
        public string MerchantReference { get; set; }
        public string Email { get; set; }
        public string CheckoutId { get; set; }

        public CheckOutResponse(int paymentId, string merchantReference, string email, string checkoutId)
        {
            PaymentId = paymentId;
            MerchantReference = merchantReference;
            Email = email;
            CheckoutId = checkoutId;
        }
    }
}
