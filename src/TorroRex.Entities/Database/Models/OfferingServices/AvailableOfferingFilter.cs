/*
 * A filter holding an MSISDN and a PrimaryOffer, both strings.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class AvailableOfferingFilter
    {
        public string MSISDN { get; set; }
        public string PrimaryOffer { get; set; }
    }
}
