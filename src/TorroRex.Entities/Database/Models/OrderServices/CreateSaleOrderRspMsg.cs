/*
 * A response message for a created sale order, adding OrderId, CustId, AcctId and SubId to
 * BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.OrderServices
{
    public class CreateSaleOrderRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public string OrderId { get; set; }
        public long CustId { get; set; }
        public long AcctId { get; set; }
        public long SubId { get; set; }

        /// <summary>
        /// Another name for CustId: getting or setting it reads or writes CustId, so the two never
        /// differ.
        /// </summary>
        public long CustomerId { get => CustId; set => CustId = value; }
    }
}
