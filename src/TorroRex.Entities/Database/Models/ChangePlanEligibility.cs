namespace TorroRex.Entities.Database.Models
{
    // A primary offering a line on the offering may not move to.
    public class ChangePlanEligibility
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string NotEligibleOfferingId { get; set; }
    }
}
