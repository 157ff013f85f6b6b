/*
 * Records one benefit's promo code and moves it through three states. The two-argument constructor
 * creates an Available entry with a code and no client. New creates a Participating entry for a
 * client with an empty code and stamps the redemption time. ToWinner moves an existing entry to
 * Won, overwriting any earlier client and address. Every timestamp here comes from
 * DateTime.UtcNow.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class RedeemedBenefit
    {
        public int Id { get; set; }
        public int BenefitId { get; set; }
        public string PromoCode { get; set; }
        public int? ClientId { get; set; }
        public RedeemedBenefitType Status { get; set; }
        public string DeliveryAddress { get; set; }
        public RedeemedBenefitDeliveryState DeliveryState { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime? RedeemedDate { get; set; }

        public RedeemedBenefit()
        {
        }

        public RedeemedBenefit(int benefitId, string promoCode)
        {
            BenefitId = benefitId;
            PromoCode = promoCode;
            Status = RedeemedBenefitType.AVAILABLE;
            AddedDate = DateTime.UtcNow;
        }

        public static RedeemedBenefit New(int clientId, int benefitId, string deliveryAddress)
        {
            // AddedDate and RedeemedDate come from two separate UtcNow calls, so they can differ
            // by a tiny amount.
            return new RedeemedBenefit(benefitId, string.Empty)
            {
                ClientId = clientId,
                DeliveryAddress = deliveryAddress,
                Status = RedeemedBenefitType.PARTICIPATING,
                RedeemedDate = DateTime.UtcNow
            };
        }

        public void ToWinner(int clientId, string deliveryAddress)
        {
            ClientId = clientId;
            DeliveryAddress = deliveryAddress;
            Status = RedeemedBenefitType.WON;
            RedeemedDate = DateTime.UtcNow;
        }
    }
}
