/*
 * Mobile request model holding only the phone number for an early access code.
 */
namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class MobileEarlyAccessCodeModel
    {
        public string PhoneNumber { get; set; }
    }
}
