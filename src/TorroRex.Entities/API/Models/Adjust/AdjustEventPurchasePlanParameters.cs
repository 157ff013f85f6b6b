using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventPurchasePlanParameters : AdjustEventParameters
    {
        /// <summary>
        /// Revenue comes from price through the base constructor; the plan type and offering are
        /// added as callback keys.
        /// </summary>
        public AdjustEventPurchasePlanParameters(AdjustEvent adjustEvent, PlanType planType, int clientId, string msisdn, float price, string offeringName, string offeringId)
            : base(adjustEvent, clientId, msisdn, price)
        {
            CallbackParameters["plan_type"] = planType.ToString();
            CallbackParameters["offering_name"] = offeringName;
            CallbackParameters["offering_id"] = offeringId;
        }

        /// <summary>
        /// Chains to the typed-property overload with order id 0, so payment, hybrid and guest data
        /// go only into properties. Revenue is set here because that overload passes no amount.
        /// is_data_plan and is_esim are the only keys added beyond client_id and msisdn.
        /// </summary>
        public AdjustEventPurchasePlanParameters(AdjustEvent adjustEvent, PaymentType paymentType, bool isHybrid, bool isGuest, bool isDataPlan, bool isESim, int clientId, string msisdn, float price, string planName = null, string offeringId = null)
            : base(adjustEvent, paymentType, isHybrid, clientId, 0, isGuest, msisdn, planName, offeringId)
        {
            Revenue = price;
            CallbackParameters["is_data_plan"] = isDataPlan.ToString();
            CallbackParameters["is_esim"] = isESim.ToString();
        }
    }
}
