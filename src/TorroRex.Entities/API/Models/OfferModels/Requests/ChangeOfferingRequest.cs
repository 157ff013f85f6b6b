namespace TorroRex.Entities.API.Models.OfferModels.Requests
{
    public class ChangeOfferingRequest
    {
        public string PhoneNumber { get; set; }
        public string NewOfferId { get; set; }
    }
}
