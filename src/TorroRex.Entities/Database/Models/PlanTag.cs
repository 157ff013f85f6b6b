/*
 * A plan tag with Arabic and English names, the PlanType it belongs to, an IsPackage flag and an
 * integer sort position.
 */
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.Database.Models
{
    public class PlanTag
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public PlanType PlanType { get; set; }
        public bool IsPackage { get; set; }
        public int Sorting { get; set; }
    }
}
