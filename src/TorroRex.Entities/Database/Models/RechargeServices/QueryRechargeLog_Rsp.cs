/*
 * An outer wrapper whose single property holds a QueryRechargeLogRspMsg message.
 */
namespace TorroRex.Entities.Database.Models.RechargeServices
{
    public class QueryRechargeLog_Rsp
    {
        public QueryRechargeLogRspMsg QueryRechargeLogRspMsg { get; set; }
    }
}
