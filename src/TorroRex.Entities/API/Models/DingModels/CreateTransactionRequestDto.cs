namespace TorroRex.Entities.API.Models.DingModels
{
    public class CreateTransactionRequestDto
    {
    }
}
