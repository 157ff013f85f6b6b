namespace TorroRex.Entities.Database.Models
{
    public class ClientReferralCodeInfo
    {
        public int Id { get; set; }
        public string Msisdn { get; set; }
        public decimal? DiscountPercentage { get; set; }
        public string DiscountOfferId { get; set; }
        public string PrimaryOfferingId { get; set; }
    }
}
