/*
 * MNP order query reply with the base response fields, the service number, the order status as
 * text, and the numeric MNPStatus inside MNPOrderInfo.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QueryMNPOrderRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public string ServiceNumber { get; set; }
        public string OrderStatus { get; set; }

        public MNPOrderInfo MNPOrderInfo { get; set; }
    }
}
