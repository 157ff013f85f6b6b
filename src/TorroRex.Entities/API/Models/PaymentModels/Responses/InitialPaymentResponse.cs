/*
 * Extends CheckOutResponse with a recurring payment id; the constructor hands the four checkout
 * values to the base constructor, then sets the new id.
 */
namespace TorroRex.Entities.API.Models.PaymentModels.Responses
{
    public class InitialPaymentResponse : CheckOutResponse
    {
        public int RecurringPaymentId { get; set; }

        public InitialPaymentResponse(int paymentId, string merchantReference, string email, string checkoutId, int recurringPaymentId)
            : base(paymentId, merchantReference, email, checkoutId)
        {
            RecurringPaymentId = recurringPaymentId;
        }
    }
}
