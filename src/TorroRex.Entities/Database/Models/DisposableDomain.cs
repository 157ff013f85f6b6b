namespace TorroRex.Entities.Database.Models
{
    public class DisposableDomain
    {
        public string Domain { get; set; }
    }
}
