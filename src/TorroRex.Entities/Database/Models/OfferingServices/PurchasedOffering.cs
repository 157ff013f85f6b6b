/*
 * A purchased offering with its OfferingKey and name, plus effective date, expiry date and payment
 * type, all three kept as strings.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class PurchasedOffering
    {
        public OfferingKey OfferingId { get; set; }
        public string OfferingName { get; set; }
        public string EffectiveDate { get; set; }
        public string ExpireDate { get; set; }
        public string PaymentType { get; set; }
    }
}
