/*
 * Input pairing an email address with a password-reset verification code.
 */
namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class VerifyPasswordResetModel
    {
        public string Email { get; set; }
        public string Code { get; set; }
    }
}
