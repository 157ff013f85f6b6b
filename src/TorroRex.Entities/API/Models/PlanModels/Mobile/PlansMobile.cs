namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    // What the mobile lists of add-on and roaming plans share.
    public abstract class PlansMobile
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public int ValidityPeriodInDays { get; set; }
        public int Sorting { get; set; }
    }
}
