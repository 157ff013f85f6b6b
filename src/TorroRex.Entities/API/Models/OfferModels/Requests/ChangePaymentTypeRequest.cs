/*
 * Pairs a phone number with a new offer id for a payment type change.
 */
namespace TorroRex.Entities.API.Models.OfferModels.Requests
{
    public class ChangePaymentTypeRequest
    {
        public string PhoneNumber { get; set; }
        public string NewOfferId { get; set; }
    }
}
