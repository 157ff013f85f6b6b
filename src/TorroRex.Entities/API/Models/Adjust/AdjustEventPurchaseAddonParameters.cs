/*
 * Add-on purchase event: the same callback keys as a plan purchase, plus the PlanName and
 * OfferingId properties. They are set here because the plan-type base constructor leaves them
 * unset.
 */
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventPurchaseAddonParameters : AdjustEventPurchasePlanParameters
    {
        public AdjustEventPurchaseAddonParameters(AdjustEvent adjustEvent, PlanType planType, int clientId, string msisdn, float price, string planName, string offeringName, string offeringId)
            : base(adjustEvent, planType, clientId, msisdn, price, offeringName, offeringId)
        {
            PlanName = planName;
            OfferingId = offeringId;
        }
    }
}
