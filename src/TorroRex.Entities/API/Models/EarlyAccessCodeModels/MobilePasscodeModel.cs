/*
 * Mobile request pairing a phone number with an early access passcode.
 */
namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class MobilePasscodeModel
    {
        public string PhoneNumber { get; set; }
        public string Passcode { get; set; }
    }
}
