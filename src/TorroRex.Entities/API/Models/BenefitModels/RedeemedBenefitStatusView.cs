/*
 * Counts the redeemed benefits that have one status.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class RedeemedBenefitStatusView
    {
        public RedeemedBenefitType Status { get; set; }
        public int Count { get; set; }
    }
}
