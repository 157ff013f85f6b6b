/*
 * Carries the single e-mail address to verify.
 */
namespace TorroRex.Entities.API.Models.Auth.Mobile
{
    public class EmailVerify
    {
        public string Email { get; set; }
    }
}
