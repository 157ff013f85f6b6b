/*
 * Carries a user name and password for the login service.
 */
namespace TorroRex.Entities.API.Models.SematiModels.LoginService
{
    public class LoginServiceRequestModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
