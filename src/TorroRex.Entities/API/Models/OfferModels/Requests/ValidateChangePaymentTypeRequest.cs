/*
 * Carries the single phone number field for a payment type change check.
 */
namespace TorroRex.Entities.API.Models.OfferModels.Requests
{
    public class ValidateChangePaymentTypeRequest
    {
        public string PhoneNumber { get; set; }
    }
}
