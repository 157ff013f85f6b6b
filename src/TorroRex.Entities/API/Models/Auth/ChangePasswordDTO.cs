namespace TorroRex.Entities.API.Models.Auth
{
    public class ChangePasswordDTO
    {
    }
}
