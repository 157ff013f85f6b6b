/*
 * A response message that adds an array of RechargeLogRecord entries to BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.RechargeServices
{
    public class QueryRechargeLogRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public RechargeLogRecord[] RechargeLog { get; set; }
    }
}
