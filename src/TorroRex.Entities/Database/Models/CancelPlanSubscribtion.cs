/*
 * Pairs an offering id with a cancel offering id stored beside it.
 */
namespace TorroRex.Entities.Database.Models
{
    public class CancelPlanSubscribtion
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string CancelOfferingId { get; set; }
    }
}
