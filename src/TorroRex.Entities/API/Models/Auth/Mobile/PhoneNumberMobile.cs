namespace TorroRex.Entities.API.Models.Auth.Mobile
{
    public class PhoneNumberMobile
    {
    }
}
