namespace TorroRex.Entities.API.Models.SecurityPINModels
{
    public class GuestSecurityPINRequest
    {
    }
}
