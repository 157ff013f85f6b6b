namespace TorroRex.Entities.API.Models.PromoOffersModels
{
    public class PostpaidEligibilityRequest
    {
    }
}
