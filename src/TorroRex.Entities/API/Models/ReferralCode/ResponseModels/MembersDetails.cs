/*
 * Describes one member by number, active flag and bonus balance.
 */
namespace TorroRex.Entities.API.Models.ReferralCode.ResponseModels
{
    public class MembersDetails
    {
        public decimal BonusBalance { get; set; }
        public bool IsActive { get; set; }
        public string MemberNum { get; set; }
    }
}
