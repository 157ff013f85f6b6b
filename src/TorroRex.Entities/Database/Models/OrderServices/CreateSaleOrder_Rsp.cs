/*
 * An outer wrapper whose single property holds a CreateSaleOrderRspMsg message.
 */
namespace TorroRex.Entities.Database.Models.OrderServices
{
    public class CreateSaleOrder_Rsp
    {
        public CreateSaleOrderRspMsg CreateSaleOrderRspMsg { get; set; }
    }
}
