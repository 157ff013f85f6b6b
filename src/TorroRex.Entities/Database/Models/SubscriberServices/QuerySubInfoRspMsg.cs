/*
 * Adds the subscriber's details to the base response for the subscriber info query.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QuerySubInfoRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public SubscriberInfo Subscriber { get; set; }
    }
}
