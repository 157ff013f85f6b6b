namespace TorroRex.Entities.API.Models.GlobalSettingsModels
{
    public class UpdateGlobalSettingsRequest
    {
    }
}
