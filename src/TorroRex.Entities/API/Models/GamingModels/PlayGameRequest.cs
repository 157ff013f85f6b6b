namespace TorroRex.Entities.API.Models.GamingModels
{
    public class PlayGameRequest
    {
    }
}
