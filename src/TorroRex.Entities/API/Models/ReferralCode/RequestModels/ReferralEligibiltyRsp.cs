/*
 * Reports whether a referral eligibility check passed, as a single flag.
 */
namespace TorroRex.Entities.API.Models.ReferralCode.RequestModels
{
    public class ReferralEligibiltyRsp
    {
        public bool Eligible { get; set; }
    }
}
