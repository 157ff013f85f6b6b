namespace TorroRex.Entities.Database.Models.OrderServices
{
    public class CreateSaleOrderRspMsg
    {
    }
}
