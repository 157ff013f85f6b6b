namespace TorroRex.Entities.Database.Models
{
    public class ExtraSimOtoOrder
    {
        public int Id { get; set; }
        public int OtoOrderId { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public TorroRex.Entities.Enums.SimType SimType { get; set; }
        public TorroRex.Entities.Enums.SimActivationStatus ActivationStatus { get; set; }
    }
}
