/*
 * Adds the order id of the change to the common response fields.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.SubscriberServices
{
    public class ChangePaymentTypeRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public string OrderId { get; set; }
    }
}
