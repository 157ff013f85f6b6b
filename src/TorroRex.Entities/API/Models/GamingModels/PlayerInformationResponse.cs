namespace TorroRex.Entities.API.Models.GamingModels
{
    public class PlayerInformationResponse
    {
    }
}
