/*
 * Envelope that wraps one MNP order query response message.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QueryMNPOrder_Rsp
    {
        public QueryMNPOrderRspMsg QueryMNPOrderRspMsg { get; set; }
    }
}
