using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Benefit
    {
        public int Id { get; set; }
        public BenefitType Type { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
    }
}
