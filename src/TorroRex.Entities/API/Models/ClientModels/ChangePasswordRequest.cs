namespace TorroRex.Entities.API.Models.ClientModels
{
    public class ChangePasswordRequest
    {
    }
}
