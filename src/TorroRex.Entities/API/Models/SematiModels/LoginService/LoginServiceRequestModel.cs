namespace TorroRex.Entities.API.Models.SematiModels.LoginService
{
    public class LoginServiceRequestModel
    {
    }
}
