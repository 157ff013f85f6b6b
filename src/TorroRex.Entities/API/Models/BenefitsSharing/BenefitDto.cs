namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class BenefitDto
    {
        public int BenefitType { get; set; }
        public int SharedCount { get; set; }
    }
}
