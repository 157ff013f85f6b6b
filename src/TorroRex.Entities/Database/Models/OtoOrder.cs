namespace TorroRex.Entities.Database.Models
{
    public class OtoOrder
    {
        public int Id { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
    }
}
