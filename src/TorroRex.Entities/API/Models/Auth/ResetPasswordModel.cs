/*
 * Reset form: the reset token, a new password and its repeat.
 */
namespace TorroRex.Entities.API.Models.Auth
{
    public class ResetPasswordModel
    {
        public string ResetToken { get; set; }
        public string Password { get; set; }
        public string RepeatPassword { get; set; }
    }
}
