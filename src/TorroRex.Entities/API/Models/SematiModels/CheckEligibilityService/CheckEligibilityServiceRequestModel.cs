/*
 * Carries the inputs for a person eligibility check: person id, action, optional person type and
 * nationality codes, subscription type and line type.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService
{
    public class CheckEligibilityServiceRequestModel
    {
        public string PersonId { get; set; }
        public ActionType ActionType { get; set; }
        public int? PersonTypeId { get; set; }
        public int? Nationality { get; set; }
        public PaymentType SubscriptionType { get; set; }
        public LineType LineType { get; set; }
    }
}
