using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.CommitmentModels
{
    // A commitment with the names of its primary plan.
    public class CommitmentGridView : Commitment
    {
        public string PlanNameEN { get; set; }
        public string PlanNameAR { get; set; }
        public string PlanOfferingId { get; set; }

        public int Id { get; set; }

        public int CommitmentPeriod { get; set; }
    }
}
