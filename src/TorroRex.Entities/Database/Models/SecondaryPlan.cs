namespace TorroRex.Entities.Database.Models
{
    public class SecondaryPlan
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string OfferingName { get; set; }
        public decimal Price { get; set; }
        public TorroRex.Entities.Enums.Plan.PlanType PlanType { get; set; }
        public bool SendInitialBalance { get; set; }
        public string DisplayNameEN { get; set; }
        public string DisplayNameAR { get; set; }
    }
}
