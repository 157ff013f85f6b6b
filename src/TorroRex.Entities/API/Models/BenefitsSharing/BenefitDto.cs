namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class BenefitDto
    {
        public int SharedCount { get; set; }
        public string BenefitType { get; set; }
    }
}
