/*
 * Holds one benefit type's sharing state: its current and maximum share values and whether sharing
 * is enabled.
 */
namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class BenefitDetailsDTO
    {
        public int BenefitType { get; set; }
        public double Current { get; set; }
        public double MaxShare { get; set; }
        public bool IsEnable { get; set; }
    }
}
