/*
 * Copies a RoamingDetails entity into a flat object that keeps both languages side by side:
 * roaming tips, terms and conditions, and auto-payment text, each in Arabic and English, plus the
 * Id. The empty constructor leaves every field at its default, and the other one needs a non-null
 * entity.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class RoamingDetailsDTO
    {
        public int Id { get; set; }
        public string RoamingTipsAR { get; set; }
        public string RoamingTipsEN { get; set; }
        public string TermsAndConditionsAR { get; set; }
        public string TermsAndConditionsEN { get; set; }
        public string AutoPaymentAR { get; set; }
        public string AutoPaymentEN { get; set; }

        public RoamingDetailsDTO()
        {
        }

        public RoamingDetailsDTO(RoamingDetails e)
        {
            Id = e.Id;
            RoamingTipsAR = e.RoamingTipsAR;
            RoamingTipsEN = e.RoamingTipsEN;
            TermsAndConditionsAR = e.TermsAndConditionsAR;
            TermsAndConditionsEN = e.TermsAndConditionsEN;
            AutoPaymentAR = e.AutoPaymentAR;
            AutoPaymentEN = e.AutoPaymentEN;
        }
    }
}
