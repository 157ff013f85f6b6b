/*
 * Adds SubId, CustId and AcctId as 64-bit integers to the shared base response message.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QueryEntityIdsRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public long SubId { get; set; }
        public long CustId { get; set; }
        public long AcctId { get; set; }
    }
}
