/*
 * Wraps the referral code terms text in a single field.
 */
namespace TorroRex.Entities.API.Models.ReferralCode.ResponseModels
{
    public class ReferralCodeTermsRsp
    {
        public string terms { get; set; }
    }
}
