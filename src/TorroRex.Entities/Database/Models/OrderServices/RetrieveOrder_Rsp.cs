/*
 * An outer wrapper whose single property holds a RetrieveOrderRspMsg message.
 */
namespace TorroRex.Entities.Database.Models.OrderServices
{
    public class RetrieveOrder_Rsp
    {
        public RetrieveOrderRspMsg RetrieveOrderRspMsg { get; set; }
    }
}
