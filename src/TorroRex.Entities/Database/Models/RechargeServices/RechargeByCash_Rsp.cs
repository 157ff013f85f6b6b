/*
 * Outer response envelope that wraps a single cash recharge response message.
 */
namespace TorroRex.Entities.Database.Models.RechargeServices
{
    public class RechargeByCash_Rsp
    {
        public RechargeByCashRspMsg RechargeByCashRspMsg { get; set; }
    }
}
