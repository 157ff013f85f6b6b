namespace TorroRex.Entities.API.Models.PaymentModels.Responses
{
    public class CheckOutResponse
    {
    }
}
