namespace TorroRex.Entities.Database.Models
{
    public class GameConfiguration
    {
    }
}
