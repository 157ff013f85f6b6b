/*
 * Carries the fields for moving a phone number to a new offering; the nullable flags and
 * discounted price let a caller leave them unset, distinct from false or zero.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.OfferModels.Requests
{
    public class ChangeOfferingRequest
    {
        public string PhoneNumber { get; set; }
        public string NewOfferId { get; set; }
        public string PromoCode { get; set; }
        public bool? IsOfferForYou { get; set; }
        public bool? IsRetentionOffer { get; set; }
        public bool? IsRenewPrimaryPlan { get; set; }
        public decimal? OfferDiscountedPrice { get; set; }
        public List<string> ToBeDeactivatedExtraSimNumbers { get; set; }
    }
}
