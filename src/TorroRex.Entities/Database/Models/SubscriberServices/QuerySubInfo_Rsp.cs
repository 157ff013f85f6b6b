/*
 * Envelope that wraps one subscriber info query response message.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QuerySubInfo_Rsp
    {
        public QuerySubInfoRspMsg QuerySubInfoRspMsg { get; set; }
    }
}
