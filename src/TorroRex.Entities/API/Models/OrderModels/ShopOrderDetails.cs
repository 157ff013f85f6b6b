namespace TorroRex.Entities.API.Models.OrderModels
{
    public class ShopOrderDetails
    {
    }
}
