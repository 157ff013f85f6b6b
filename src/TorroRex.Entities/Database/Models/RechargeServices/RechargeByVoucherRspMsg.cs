/*
 * Adds the voucher's face value and the resulting balance details to the shared base response
 * message.
 */
namespace TorroRex.Entities.Database.Models.RechargeServices
{
    public class RechargeByVoucherRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public decimal FaceValue { get; set; }
        public RechargeBalanceInfo BalanceInfo { get; set; }
    }
}
