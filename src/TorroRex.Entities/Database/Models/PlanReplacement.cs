/*
 * Pairs an old offering id string with a new one.
 */
namespace TorroRex.Entities.Database.Models
{
    public class PlanReplacement
    {
        public int Id { get; set; }
        public string OldOfferingId { get; set; }
        public string NewOfferingId { get; set; }
    }
}
