/*
 * Username and password login; only the username is trimmed, so spaces in the password are kept.
 */
namespace TorroRex.Entities.API.Models.Auth.Open
{
    public class OpenLoginModel
    {
        public string Username { get; set; }
        public string Password { get; set; }

        public void CleanUpInputs()
        {
            Username = Username?.Trim();
        }
    }
}
