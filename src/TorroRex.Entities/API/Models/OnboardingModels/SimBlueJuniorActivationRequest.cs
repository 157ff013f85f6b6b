/*
 * Carries an IAM token, an optional order id and a list of ICCID strings.
 */
namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class SimBlueJuniorActivationRequest
    {
        public string IAMToken { get; set; }
        public int? OrderId { get; set; }
        public System.Collections.Generic.List<string> ICCID { get; set; }
    }
}
