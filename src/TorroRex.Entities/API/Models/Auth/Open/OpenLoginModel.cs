namespace TorroRex.Entities.API.Models.Auth.Open
{
    public class OpenLoginModel
    {
    }
}
