/*
 * A response message that adds an array of RetrievedOrders to BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.OrderServices
{
    public class RetrieveOrderRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public RetrievedOrders[] RetrieveOrderList { get; set; }
    }
}
