/*
 * Holds how much of one benefit type is shared.
 */
namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class BenefitDetails
    {
        public int BenefitType { get; set; }
        public int SharedCount { get; set; }
    }
}
