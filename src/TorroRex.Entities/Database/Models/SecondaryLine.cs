namespace TorroRex.Entities.Database.Models
{
    public class SecondaryLine
    {
        public string SecondaryMSISDN { get; set; }
        public int PrimaryClientId { get; set; }
        public int SecondaryClientId { get; set; }
        public bool IsDefault { get; set; }
    }
}
