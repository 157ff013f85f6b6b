using TorroRex.Entities.Enums;
namespace TorroRex.Entities.Database.Models
{
    public class Commitment
    {
        public int Id { get; set; }
        public bool IsFree { get; set; }

        public int PlanId { get; set; }

        public NumberTiers NumberTier { get; set; }

        public string NameEN { get; set; }

        public string NameAR { get; set; }

        public int PrimaryPlanId { get; set; }

        public int CommitmentPeriod { get; set; }
    }
}
