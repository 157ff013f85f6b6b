/*
 * Holds the bilingual name, plan type, package flag, sort order and linked category ids for a new
 * plan tag; UpdatePlanTagRequest adds an Id.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.PlanModels.Tags
{
    public class CreatePlanTagRequest
    {
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public PlanType PlanType { get; set; }
        public bool IsPackage { get; set; }
        public int Sorting { get; set; }
        public List<int> CategoryIdList { get; set; }
    }
}
