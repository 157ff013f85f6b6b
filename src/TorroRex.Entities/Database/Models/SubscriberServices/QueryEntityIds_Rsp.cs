/*
 * Envelope that wraps one QueryEntityIdsRspMsg as the outer response.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QueryEntityIds_Rsp
    {
        public QueryEntityIdsRspMsg QueryEntityIdsRspMsg { get; set; }
    }
}
