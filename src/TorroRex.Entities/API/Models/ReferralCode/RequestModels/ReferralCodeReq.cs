/*
 * Carries a code to check, together with a phone number, the chosen primary offering, a
 * number-porting flag, an extra SIM count and an optional commitment.
 */
namespace TorroRex.Entities.API.Models.ReferralCode.RequestModels
{
    public class ReferralCodeReq
    {
        public string Code { get; set; }
        public string PhoneNumber { get; set; }
        public string PrimaryOfferingId { get; set; }
        public bool IsMNP { get; set; }
        public int ExtraSimCount { get; set; }
        public int? CommitmentId { get; set; }
    }
}
