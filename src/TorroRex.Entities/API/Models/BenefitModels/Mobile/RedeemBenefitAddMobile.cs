/*
 * Holds a mobile request to redeem a benefit, with an optional delivery address that is checked
 * against the benefit's type.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class RedeemBenefitAddMobile
    {
        public int BenefitId { get; set; }
        public string DeliveryAddress { get; set; }

        // A first-participant benefit is delivered: it needs an address.
        public void ValidateDeliveryAddressByType(BenefitType type)
        {
            // A null, empty or whitespace-only address counts as missing. Benefits of any other
            // type pass with no address at all.
            if (type == BenefitType.FIRST_PARTICIPANT && string.IsNullOrWhiteSpace(DeliveryAddress))
            {
                throw new KSAException(KSAExceptionCode.Benefit.DeliveryAddressIsMissing);
            }
        }
    }
}
