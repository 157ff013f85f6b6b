/*
 * Adds the token returned by a login to the base Semati response fields.
 */
namespace TorroRex.Entities.Database.Models.Semati.LoginService
{
    public class LoginServiceResponse : BaseSematiResponse
    {
        public string Token { get; set; }
    }
}
