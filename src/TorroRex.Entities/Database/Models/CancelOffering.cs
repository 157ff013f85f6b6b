namespace TorroRex.Entities.Database.Models
{
    public class CancelOffering
    {
        public string PhoneNumber { get; set; }
        public string OfferingId { get; set; }
    }
}
