namespace TorroRex.Entities.Database.Models
{
    public class GameConfiguration
    {
        public int Id { get; set; }
    }
}
