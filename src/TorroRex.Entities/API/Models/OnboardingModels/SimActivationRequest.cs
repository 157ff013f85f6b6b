/*
 * Carries IAM and Absher tokens, an optional order id and a list of ICCID strings.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class SimActivationRequest
    {
        public string IAMToken { get; set; }
        public string AbsherToken { get; set; }
        public int? OrderId { get; set; }
        public List<string> ICCID { get; set; }
    }
}
