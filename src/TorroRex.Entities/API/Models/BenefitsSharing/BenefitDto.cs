/*
 * Gives a benefit type, as an int, together with a shared count.
 */
namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class BenefitDto
    {
        public int SharedCount { get; set; }
        public int BenefitType { get; set; }
    }
}
