/*
 * Picks one language out of a RoamingDetails entity for the client. Roaming tips, terms and
 * conditions, and auto-payment text each come from the Arabic column when the language is Arabic,
 * and from the English column for any other language. Unlike RoamingDetailsDTO, it carries no Id.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class RoamingDetailsResponse
    {
        public string RoamingTips { get; set; }
        public string TermsAndConditions { get; set; }
        public string AutoPayment { get; set; }

        public RoamingDetailsResponse()
        {
        }

        public RoamingDetailsResponse(RoamingDetails e, ServiceLanguage language)
        {
            RoamingTips = language == ServiceLanguage.Arabic ? e.RoamingTipsAR : e.RoamingTipsEN;
            TermsAndConditions = language == ServiceLanguage.Arabic ? e.TermsAndConditionsAR : e.TermsAndConditionsEN;
            AutoPayment = language == ServiceLanguage.Arabic ? e.AutoPaymentAR : e.AutoPaymentEN;
        }
    }
}
