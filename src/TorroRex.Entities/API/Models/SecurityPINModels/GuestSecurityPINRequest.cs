/*
 * Carries a number and a PIN for a guest PIN request.
 */
namespace TorroRex.Entities.API.Models.SecurityPINModels
{
    public class GuestSecurityPINRequest
    {
        public string MSISDN { get; set; }
        public string PIN { get; set; }
    }
}
