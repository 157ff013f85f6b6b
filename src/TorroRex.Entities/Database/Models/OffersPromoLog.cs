/*
 * Each row ties one client and line to a code, a price and the primary, secondary, discounted and
 * to-be-deleted offering ids involved. It also holds a status, a promotion id, a name and added
 * and modified times.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    // A promo code or offer a client's line redeemed, applied or used on a change of offering.
    public class OffersPromoLog
    {
        public int Id { get; set; }
        public DateTime AddedDate { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
        public int ClientId { get; set; }
        public string ClientMsisdn { get; set; }
        public string PromoCode { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Nullable, unlike Price, so a row can record a price with no discount percentage.
        /// </summary>
        public decimal? DiscountPercentage { get; set; }
        public string SecondaryOfferingId { get; set; }
        public string PrimaryOfferingId { get; set; }
        public string ToBeDeletedSecondaryOfferId { get; set; }
        public string DiscountedOfferId { get; set; }
        public int? Validity { get; set; }
        public OfferPromoStatus Status { get; set; }
        /// <summary>
        /// A plain int that is not nullable, so a row whose PromotionId is never set holds 0.
        /// </summary>
        public int PromotionId { get; set; }
        public string Name { get; set; }
    }
}
