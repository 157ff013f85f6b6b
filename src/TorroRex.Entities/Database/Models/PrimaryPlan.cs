namespace TorroRex.Entities.Database.Models
{
    public class PrimaryPlan
    {
        public int Id { get; set; }
        public TorroRex.Entities.Enums.NumberTiers DefaultVanityLevel { get; set; }
        public string OfferingId { get; set; }
        public TorroRex.Entities.Enums.PaymentType PaymentType { get; set; }
        public bool IsNewUserPlan { get; set; }
        public bool IsHybrid { get; set; }
        public bool SendInitialBalance { get; set; }
        public decimal CreditLimit { get; set; }
    }
}
