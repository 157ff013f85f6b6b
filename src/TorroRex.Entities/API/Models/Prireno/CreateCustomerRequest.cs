namespace TorroRex.Entities.API.Models.Prireno
{
    public class CreateCustomerRequest
    {
    }
}
