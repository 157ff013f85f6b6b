/*
 * Holds the common id and result of a payment response. The details constructor takes them from
 * the first listed payment, and falls back to the details' own result when there is no payment or
 * the payment has no result.
 */
using System.Linq;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class BaseHyperPayResponse
    {
        public string Id { get; set; }
        public HyperPayResult Result { get; set; }

        public BaseHyperPayResponse()
        {
        }

        public BaseHyperPayResponse(PaymentDetailsResponse paymentDetails)
        {
            // A null or empty payment list leaves Id null.
            var payment = paymentDetails?.Payments?.FirstOrDefault();
            Id = payment?.Id;
            Result = payment?.Result ?? paymentDetails?.Result;
        }
    }
}
