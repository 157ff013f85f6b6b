/*
 * Returns a redeemed benefit's promo code, its QR code and its type to mobile; the constructor
 * sets all three.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class RedeemedBenefitViewMobile
    {
        public string PromoCode { get; set; }
        public string QRCode { get; set; }
        public BenefitType Type { get; set; }

        public RedeemedBenefitViewMobile(string promoCode, string qrCode, BenefitType type)
        {
            PromoCode = promoCode;
            QRCode = qrCode;
            Type = type;
        }
    }
}
