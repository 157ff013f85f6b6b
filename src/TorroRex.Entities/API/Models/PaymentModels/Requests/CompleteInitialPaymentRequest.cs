namespace TorroRex.Entities.API.Models.PaymentModels.Requests
{
    public class CompleteInitialPaymentRequest
    {
    }
}
