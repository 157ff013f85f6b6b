namespace TorroRex.Entities.API.Models.PaymentModels.DTO
{
    public class ConfirmPaymentRequest
    {
    }
}
