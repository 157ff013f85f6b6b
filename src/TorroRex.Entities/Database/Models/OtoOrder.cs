namespace TorroRex.Entities.Database.Models
{
    public class OtoOrder
    {
        public int Id { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public string OtoOrderId { get; set; }
        public TorroRex.Entities.Enums.DeliveryPaymentStatus? PaymentStatus { get; set; }
        public int? SelectedPlanId { get; set; }
        public TorroRex.Entities.Enums.SimType SimType { get; set; }
    }
}
