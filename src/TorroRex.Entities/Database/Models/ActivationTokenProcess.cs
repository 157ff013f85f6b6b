namespace TorroRex.Entities.Database.Models
{
    public class ActivationTokenProcess
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public bool IsExpired { get; set; }
    }
}
