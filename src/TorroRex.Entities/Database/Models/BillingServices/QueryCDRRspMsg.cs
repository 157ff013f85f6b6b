/*
 * A call record query response: the base response fields plus an array of records.
 */
namespace TorroRex.Entities.Database.Models.BillingServices
{
    public class QueryCDRRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public CDRInfo[] CDRInfo { get; set; }
    }
}
