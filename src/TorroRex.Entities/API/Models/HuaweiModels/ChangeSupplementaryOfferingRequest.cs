/*
 * Asks to change a subscriber's supplementary offering, giving the phone number and the new
 * offering Id. It also carries the pricing context: promotion, retention and offer-for-you flags,
 * a discount offering Id, the discounted price, a promo percentage, and a call-screen eligibility
 * flag. The second constructor copies the phone number, new offering Id and the two flags from a
 * ChangeOfferingRequest, and takes the rest as arguments.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangeSupplementaryOfferingRequest
    {
        public string PhoneNumber { get; set; }
        public string NewOfferId { get; set; }
        public string DiscountOfferingId { get; set; }
        public bool IsOfferForYou { get; set; }
        public bool? IsRetentionOffer { get; set; }
        public bool IsPromo { get; set; }
        public decimal DiscountedOfferPrice { get; set; }
        public decimal? PromoDiscountPercentage { get; set; }
        public bool? CallScreenCheckEligibility { get; set; }

        public ChangeSupplementaryOfferingRequest()
        {
        }

        public ChangeSupplementaryOfferingRequest(TorroRex.Entities.API.Models.OfferModels.Requests.ChangeOfferingRequest request, bool? callScreenCheckEligibility, decimal? promoDiscountPercentage, decimal discountedOfferPrice = 0, bool isPromo = false, string discountOfferingId = null)
        {
            PhoneNumber = request.PhoneNumber;
            NewOfferId = request.NewOfferId;
            // A null IsOfferForYou becomes false, while IsRetentionOffer keeps a null value.
            IsOfferForYou = request.IsOfferForYou ?? false;
            IsRetentionOffer = request.IsRetentionOffer;
            CallScreenCheckEligibility = callScreenCheckEligibility;
            PromoDiscountPercentage = promoDiscountPercentage;
            DiscountedOfferPrice = discountedOfferPrice;
            IsPromo = isPromo;
            DiscountOfferingId = discountOfferingId;
        }
    }
}
