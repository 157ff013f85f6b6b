/*
 * Registration input: email, password, first and last name and phone number, with no checks of its
 * own.
 */
namespace TorroRex.Entities.API.Models.UserModels
{
    public class RegisterModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
