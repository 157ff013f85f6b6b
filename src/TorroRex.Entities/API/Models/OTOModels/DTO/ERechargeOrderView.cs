/*
 * Summary of an e-recharge order; both constructors read the order number and MSISDN from the
 * order, and this one takes the price and plan id from a recharge denomination.
 */
using TorroRex.Entities.API.Models.RechargeDenominationModels.DTO;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class ERechargeOrderView
    {
        public string OrderId { get; set; }
        public string PhoneNumber { get; set; }
        public int TopUpPlanId { get; set; }
        public decimal Price { get; set; }

        public ERechargeOrderView(OtoOrder order, RechargeDenominationDTO topUpPlan)
        {
            OrderId = order.OtoOrderId;
            PhoneNumber = order.MSISDN;
            TopUpPlanId = topUpPlan.Id;
            Price = topUpPlan.Denomination;
        }

        /// <summary>
        /// Takes a bare amount and leaves TopUpPlanId at 0, so 0 here means no plan was given.
        /// </summary>
        public ERechargeOrderView(OtoOrder order, decimal amount)
        {
            OrderId = order.OtoOrderId;
            PhoneNumber = order.MSISDN;
            Price = amount;
        }
    }
}
