namespace TorroRex.Entities.Database.Models
{
    public class Commitment
    {
        public int Id { get; set; }
        public bool IsFree { get; set; }
    }
}
