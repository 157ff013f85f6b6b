/*
 * Carries a PIN and the number it goes with.
 */
namespace TorroRex.Entities.API.Models.SecurityPINModels
{
    public class SecurityPINRequestModel
    {
        public string PIN { get; set; }
        public string MSISDN { get; set; }
    }
}
