/*
 * Roaming subscription event: the plan-purchase keys plus country, operator and plan_tag. Null
 * values are stored as null entries rather than left out.
 */
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventRoamingSubscribeParameters : AdjustEventPurchasePlanParameters
    {
        public AdjustEventRoamingSubscribeParameters(AdjustEvent adjustEvent, PlanType planType, int clientId, string msisdn, float price, string country, string operatorName, string planTag, string offeringName, string offeringId)
            : base(adjustEvent, planType, clientId, msisdn, price, offeringName, offeringId)
        {
            CallbackParameters["country"] = country;
            CallbackParameters["operator"] = operatorName;
            CallbackParameters["plan_tag"] = planTag;
        }
    }
}
