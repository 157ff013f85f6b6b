namespace TorroRex.Entities.API.Models.OfferModels.Requests
{
    public class ValidateChangePaymentTypeRequest
    {
    }
}
