namespace TorroRex.Entities.API.Models.OrderSummaryModels
{
    public class OrderSummaryResponse
    {
    }
}
