namespace TorroRex.Entities.API.Models.GlobalSettingsModels
{
    public class GlobalSettingsDTO
    {
    }
}
