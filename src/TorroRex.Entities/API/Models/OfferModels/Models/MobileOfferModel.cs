namespace TorroRex.Entities.API.Models.OfferModels.Models
{
    public class MobileOfferModel
    {
    }
}
