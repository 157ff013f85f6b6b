/*
 * Promo code redemption input made of the code, the phone number and the target offering id.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RedeemPromoCodeRequest
    {
        public string PromoCode { get; set; }
        public string PhoneNumber { get; set; }
        public string OfferingId { get; set; }
    }
}
