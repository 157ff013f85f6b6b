/*
 * Links an offer to a payment type with a whole-number discount percentage and a flag that marks
 * it as the default.
 */
namespace TorroRex.Entities.Database.Models
{
    public class ReferralCodeOffers
    {
        public int Id { get; set; }
        public TorroRex.Entities.Enums.PaymentType PaymentType { get; set; }
        public bool IsDefault { get; set; }
        public string OfferId { get; set; }
        public int DiscountPercentage { get; set; }
    }
}
