using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    // A code a client won or takes part with, and the benefit it belongs to.
    public class RedeemedBenefitMobileView
    {
        public int BenefitId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string Title { get; set; }
        public BenefitType Type { get; set; }
        public string PromoCode { get; set; }
        public RedeemedBenefitType Status { get; set; }
        public DateTime? RedeemedDate { get; set; }

        public void SetTitle(ServiceLanguage language)
        {
            Title = language == ServiceLanguage.Arabic ? NameAR : NameEN;
        }
    }
}
