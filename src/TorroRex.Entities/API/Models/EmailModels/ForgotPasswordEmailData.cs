/*
 * Forgot-password email data holding the client and an OTP code string.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class ForgotPasswordEmailData
    {
        public Client Client { get; set; }
        public string OTPCode { get; set; }
    }
}
