namespace TorroRex.Entities.API.Models.AccountModels
{
    public class CreateFreeUnitRequest
    {
    }
}
