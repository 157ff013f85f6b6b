/*
 * Mobile login by phone number and code; CleanUpInputs trims both and leaves nulls as null.
 */
namespace TorroRex.Entities.API.Models.Auth.Mobile
{
    public class LoginMobile
    {
        public string PhoneNumber { get; set; }
        public string Code { get; set; }

        public void CleanUpInputs()
        {
            PhoneNumber = PhoneNumber?.Trim();
            Code = Code?.Trim();
        }
    }
}
