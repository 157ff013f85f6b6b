/*
 * Extends ConfirmHyperPayRequest with the id of a recurring payment.
 */
using TorroRex.Entities.API.Models.HyperPayModels;

namespace TorroRex.Entities.API.Models.PaymentModels.Requests
{
    public class CompleteInitialPaymentRequest : ConfirmHyperPayRequest
    {
        public int RecurringPaymentId { get; set; }
    }
}
