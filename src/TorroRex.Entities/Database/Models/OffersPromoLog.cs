using System;

namespace TorroRex.Entities.Database.Models
{
    // A promotion a client's line redeemed (or was offered), and when it was used on a change of offering.
    public class OffersPromoLog
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string ClientMsisdn { get; set; }
        public int PromotionId { get; set; }
        public string PromoCode { get; set; }
        public string OfferingId { get; set; }
        public string DiscountedOfferId { get; set; }
        public decimal? DiscountPercentage { get; set; }
        public int? Validity { get; set; }
        public string Name { get; set; }
        public bool IsUsed { get; set; }
        public DateTime RedeemedDate { get; set; }
        public DateTime? UsedDate { get; set; }
    }
}
