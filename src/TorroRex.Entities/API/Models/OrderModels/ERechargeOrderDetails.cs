/*
 * Summarises an e-recharge order with its id, MSISDN, email and amount, plus a validity text when
 * built from a RechargeDenomination.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OrderModels
{
    public class ERechargeOrderDetails
    {
        public string OrderId { get; set; }
        public string MSISDN { get; set; }
        public string Email { get; set; }
        public decimal Amount { get; set; }
        public string Validity { get; set; }

        /// <summary>
        /// Chains to the amount constructor with the plan's Denomination, then takes ValidityEN
        /// only for ServiceLanguage.EN; any other language, not just Arabic, gets ValidityAR.
        /// </summary>
        public ERechargeOrderDetails(OtoOrder order, RechargeDenomination topUpPlan, ServiceLanguage language)
            : this(order, topUpPlan.Denomination, language)
        {
            Validity = language == ServiceLanguage.EN ? topUpPlan.ValidityEN : topUpPlan.ValidityAR;
        }

        /// <summary>
        /// Validity stays null when this constructor is called directly.
        /// </summary>
        public ERechargeOrderDetails(OtoOrder order, decimal amount, ServiceLanguage language)
        {
            OrderId = order.OtoOrderId;
            MSISDN = order.MSISDN;
            Email = order.Email;
            Amount = amount;
        }
    }
}
