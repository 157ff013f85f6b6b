/*
 * Extends the base recharge model with a voucher PIN string.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeVoucherModel : BaseRechargeModel
    {
        public string PIN { get; set; }
    }
}
