using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.PlanModels
{
    // A secondary plan with the tag assigned to it (one row per assigned tag).
    public class SecondaryPlanGridView : SecondaryPlan
    {
        public int PlanTagId { get; set; }
        public int AssignedSecondaryPlanTagId { get; set; }
        public string PlanTagNameEN { get; set; }
        public string PlanTagNameAR { get; set; }
        public bool IsPackage { get; set; }
        public int PlanTagSorting { get; set; }
        public string CountryEN { get; set; }
        public string OperatorNameEN { get; set; }
    }
}
