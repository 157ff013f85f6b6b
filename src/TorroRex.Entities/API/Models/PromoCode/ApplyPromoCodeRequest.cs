/*
 * Carries the code, phone number and offering for applying a promo code, with usage context, MNP
 * flag, extra SIM count and optional commitment id.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PromoCode
{
    public class ApplyPromoCodeRequest
    {
        public string Code { get; set; }
        public string PhoneNumber { get; set; }
        public string OfferingId { get; set; }
        public PromoCodeUsageContext UsageContext { get; set; }
        public bool IsMNP { get; set; }
        public int ExtraSimCount { get; set; }
        public int? CommitmentId { get; set; }
    }
}
