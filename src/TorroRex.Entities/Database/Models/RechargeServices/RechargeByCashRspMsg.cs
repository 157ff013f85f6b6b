/*
 * Adds the balance details of a cash recharge to the shared base response message.
 */
namespace TorroRex.Entities.Database.Models.RechargeServices
{
    public class RechargeByCashRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public RechargeBalanceInfo BalanceInfo { get; set; }
    }
}
