/*
 * Benefit-redemption email data: client, benefit, redemption record and header image URL, each
 * assigned directly.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class RedeemBenefitEmailData
    {
        public Client Client { get; set; }

        public Benefit Benefit { get; set; }

        public RedeemedBenefit RedeemedBenefit { get; set; }

        public string BenefitHeaderImageUrl { get; set; }
    }
}
