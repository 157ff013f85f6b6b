/*
 * Holds an email and a password. CleanUpInputs trims only the email, keeps a null email null, and
 * leaves the password as given.
 */
namespace TorroRex.Entities.API.Models.GamingModels
{
    public class LoginModel
    {
        public string Email { get; set; }
        public string Password { get; set; }

        public void CleanUpInputs()
        {
            Email = Email?.Trim();
        }
    }
}
