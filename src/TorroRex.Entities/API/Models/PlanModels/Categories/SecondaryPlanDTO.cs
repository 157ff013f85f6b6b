/*
 * Pairs a SecondaryPlan with the ids of the tags assigned to it.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class SecondaryPlanDTO
    {
        public SecondaryPlan Plan { get; set; }
        public List<int> PlanTagIdList { get; set; }

        public SecondaryPlanDTO(SecondaryPlan plan, IEnumerable<SecondaryPlanGridView> tags)
        {
            Plan = plan;
            // Ids of zero or less are dropped, e.g. rows with 3, 0 and 5 give [3, 5]; a null tags
            // sequence gives an empty list, so PlanTagIdList is never null.
            PlanTagIdList = tags?.Where(t => t.PlanTagId > 0).Select(t => t.PlanTagId).ToList() ?? new List<int>();
        }
    }
}
