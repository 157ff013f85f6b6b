/*
 * Holds the data for emailing a redeemed benefit: the benefit id and type, a client id that may be
 * null, the email address and the promo code.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Email
{
    public class RedeemedBenefitEmailView
    {
        public int BenefitId { get; set; }
        public BenefitType Type { get; set; }
        public int? ClientId { get; set; }
        public string Email { get; set; }
        public string PromoCode { get; set; }
    }
}
