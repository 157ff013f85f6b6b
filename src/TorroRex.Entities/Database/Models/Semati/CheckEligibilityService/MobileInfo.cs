/*
 * Pairs a subscription type with a line type for the eligibility request's Mobile field.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models.Semati.CheckEligibilityService
{
    public class MobileInfo
    {
        public SubscriptionType SubscriptionType { get; set; }
        public LineType LineType { get; set; }
    }
}
