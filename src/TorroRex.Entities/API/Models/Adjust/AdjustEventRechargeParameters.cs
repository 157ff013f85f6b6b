/*
 * Recharge event data: the base constructor receives the event, client ID and MSISDN, and this
 * constructor then copies the payment and recharge values into its own properties, so everything
 * is set at construction.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventRechargeParameters : AdjustEventParameters
    {
        public PaymentMethod PaymentMethod { get; set; }
        public int PaymentId { get; set; }
        public RechargeType RechargeType { get; set; }
        public RechargeParty RechargeParty { get; set; }
        public float Amount { get; set; }

        /// <summary>
        /// The clientId and msisdn arguments go only to the base constructor, and this class keeps
        /// no copy of its own.
        /// </summary>
        public AdjustEventRechargeParameters(AdjustEvent adjustEvent, PaymentMethod paymentMethod, int clientId, int paymentId, RechargeType rechargeType, RechargeParty rechargeParty, string msisdn, float amount)
            : base(adjustEvent, clientId, msisdn)
        {
            PaymentMethod = paymentMethod;
            PaymentId = paymentId;
            RechargeType = rechargeType;
            RechargeParty = rechargeParty;
            Amount = amount;
        }
    }
}
