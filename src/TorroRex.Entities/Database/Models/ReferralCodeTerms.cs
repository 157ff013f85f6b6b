/*
 * Holds the referral code terms text in an English and an Arabic version.
 */
namespace TorroRex.Entities.Database.Models
{
    public class ReferralCodeTerms
    {
        public int Id { get; set; }
        public string TermsEn { get; set; }
        public string TermsAr { get; set; }
    }
}
