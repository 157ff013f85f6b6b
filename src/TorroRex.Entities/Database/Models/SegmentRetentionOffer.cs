namespace TorroRex.Entities.Database.Models
{
    // A retention offer shown to lines that hold the segment's supplementary offering.
    public class SegmentRetentionOffer
    {
        public int Id { get; set; }
        public string SegmentOfferId { get; set; }
        public string RetentionOfferId { get; set; }
    }
}
