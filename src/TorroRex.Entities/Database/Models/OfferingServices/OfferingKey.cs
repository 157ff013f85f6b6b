/*
 * Identifies an offering by its string id plus a long purchase sequence.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class OfferingKey
    {
        public string OfferingId { get; set; }
        public long PurchaseSeq { get; set; }
    }
}
