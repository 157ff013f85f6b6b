/*
 * Password change form: the current password, the new one and its repeat.
 */
namespace TorroRex.Entities.API.Models.Auth
{
    public class ChangePasswordDTO
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string RepeatPassword { get; set; }
    }
}
