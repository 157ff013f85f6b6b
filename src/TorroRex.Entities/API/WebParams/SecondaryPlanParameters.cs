/*
 * Secondary plan query with an array of plan types, null unless set.
 */
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.WebParams
{
    public class SecondaryPlanParameters : WebParameters
    {
        public PlanType[] PlanTypes { get; set; }
    }
}
