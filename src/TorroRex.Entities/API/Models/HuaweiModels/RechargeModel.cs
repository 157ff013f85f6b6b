/*
 * Extends the base recharge model with an amount and an associated order id.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeModel : BaseRechargeModel
    {
        public decimal Amount { get; set; }
        public string AssociatedOrderId { get; set; }
    }
}
