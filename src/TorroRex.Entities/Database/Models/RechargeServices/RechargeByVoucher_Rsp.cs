/*
 * Outer envelope that wraps a single voucher recharge response message.
 */
namespace TorroRex.Entities.Database.Models.RechargeServices
{
    public class RechargeByVoucher_Rsp
    {
        public RechargeByVoucherRspMsg RechargeByVoucherRspMsg { get; set; }
    }
}
