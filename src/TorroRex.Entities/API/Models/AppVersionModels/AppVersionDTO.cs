namespace TorroRex.Entities.API.Models.AppVersionModels
{
    public class AppVersionDTO
    {
    }
}
