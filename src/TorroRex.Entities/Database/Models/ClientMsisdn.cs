namespace TorroRex.Entities.Database.Models
{
    public class ClientMsisdn
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string PhoneNumber { get; set; }
        public string referralcode { get; set; }
        public string SubscriberStatus { get; set; }
        public string PaymentType { get; set; }
    }
}
