/*
 * One row of roaming content: tips, terms and conditions, and auto-payment text, each in an Arabic
 * and an English version.
 */
namespace TorroRex.Entities.Database.Models
{
    public class RoamingDetails
    {
        public int Id { get; set; }
        public string RoamingTipsAR { get; set; }
        public string RoamingTipsEN { get; set; }
        public string TermsAndConditionsAR { get; set; }
        public string TermsAndConditionsEN { get; set; }
        public string AutoPaymentAR { get; set; }
        public string AutoPaymentEN { get; set; }
    }
}
