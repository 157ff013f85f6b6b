using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventPurchasePlanParameters : AdjustEventParameters
    {
        public AdjustEventPurchasePlanParameters(AdjustEvent adjustEvent, PlanType planType, int clientId, string msisdn, float price, string offeringName, string offeringId)
            : base(adjustEvent, clientId, msisdn, price)
        {
            CallbackParameters["plan_type"] = planType.ToString();
            CallbackParameters["offering_name"] = offeringName;
            CallbackParameters["offering_id"] = offeringId;
        }
    }
}
