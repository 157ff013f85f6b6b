/*
 * Request body for phone-number actions. It carries the action type and the extra data some
 * actions use: offering ids, a balance transfer with its target, benefits, a promo code and an
 * auto-payment number.
 */
using System.Collections.Generic;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.BenefitsSharing;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Auth.Mobile
{
    public class PhoneNumberMobile
    {
        public string PhoneNumber { get; set; }
        public ActionType ActionType { get; set; }
        public string SecondaryOfferingId { get; set; }
        public string PrimaryOfferingId { get; set; }
        public string PrimaryPhoneNumber { get; set; }
        public decimal TransferredBalance { get; set; }
        public string TransfereePhoneNumber { get; set; }
        public List<BenefitDto> Benefits { get; set; }
        public string PromoCode { get; set; }
        public string AutoPaymentPhoneNumber { get; set; }

        public void CleanUpInputs()
        {
            // The offering ids and AutoPaymentPhoneNumber are left untrimmed.
            PhoneNumber = PhoneNumber?.Trim();
            PrimaryPhoneNumber = PrimaryPhoneNumber?.Trim();
            TransfereePhoneNumber = TransfereePhoneNumber?.Trim();
            PromoCode = PromoCode?.Trim();
        }

        // The number in its national form (5XXXXXXXX), whatever prefix it came with.
        public void ValidateNumber()
        {
            PhoneNumber = PhoneNumber.RemoveCountryCode();
        }
    }
}
