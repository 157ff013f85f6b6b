/*
 * Update request for one roaming-details record, selected by Id, holding Arabic and English
 * versions of the tips, the terms and conditions, and the auto-payment text.
 */
namespace TorroRex.Entities.API.Models.Master.Request
{
    public class UpdateRoamingDetailsRequest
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
