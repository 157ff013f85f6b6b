/*
 * Stores a single referral bonus amount under its own id.
 */
namespace TorroRex.Entities.Database.Models
{
    public class ReferralCodeBonus
    {
        public int Id { get; set; }
        public decimal BonusAmount { get; set; }
    }
}
