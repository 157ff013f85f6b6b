/*
 * A call screening offering for one country code, with its English and Arabic names.
 */
namespace TorroRex.Entities.Database.Models
{
    public class CallScreen
    {
        public int Id { get; set; }
        public string CountryCode { get; set; }
        public string OfferingId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}
