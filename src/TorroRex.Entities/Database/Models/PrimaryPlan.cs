namespace TorroRex.Entities.Database.Models
{
    public class PrimaryPlan
    {
        public string OfferingId { get; set; }
        public TorroRex.Entities.Enums.NumberTiers DefaultVanityLevel { get; set; }
        public string PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public string DisplayNameAR { get; set; }
        public string DisplayNameEN { get; set; }
        public string MonthlyValidity { get; set; }
        public string ValidityPeriodTextAR { get; set; }
        public string ValidityPeriodTextEN { get; set; }
        public string ValidityPeriod { get; set; }
        public decimal Price { get; set; }
        public int Id { get; set; }
    }
}
