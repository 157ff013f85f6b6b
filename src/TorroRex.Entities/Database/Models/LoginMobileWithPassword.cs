/*
 * Mobile login input. CleanUpInputs trims Login only, keeps it null if null, and leaves Password
 * untouched; nothing calls it automatically.
 */
namespace TorroRex.Entities.Database.Models
{
    public class LoginMobileWithPassword
    {
        public string Login { get; set; }
        public string Password { get; set; }

        public void CleanUpInputs()
        {
            Login = Login?.Trim();
        }
    }
}
