namespace TorroRex.Entities.API.WebParams.Mobile
{
    public class MobileOfferParameters
    {
    }
}
