/*
 * Links a plan id to a tag id, with its own row Id.
 */
namespace TorroRex.Entities.Database
{
    public class AssignedPrimaryPlanTag
    {
        public int Id { get; set; }
        public int PlanId { get; set; }
        public int TagId { get; set; }
    }
}
