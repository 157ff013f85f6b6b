/*
 * Carries an IAM token, an optional order id, an MSISDN string and a list of ICCID strings.
 */
namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class SimReplacementActivationRequest
    {
        public string IAMToken { get; set; }
        public int? OrderId { get; set; }
        public string MSISDN { get; set; }
        public System.Collections.Generic.List<string> ICCID { get; set; }
    }
}
