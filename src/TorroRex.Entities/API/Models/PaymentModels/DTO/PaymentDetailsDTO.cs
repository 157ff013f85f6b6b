namespace TorroRex.Entities.API.Models.PaymentModels.DTO
{
    public class PaymentDetailsDTO
    {
    }
}
