/*
 * Adds the subscriber's details to the base response for the all-information query.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QuerySubAllInfoRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public SubscriberInfo Subscriber { get; set; }
    }
}
