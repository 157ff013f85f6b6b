/*
 * Gives the shared-benefit amounts for one offering and plan name (local minutes, data, SMS and
 * social media) plus a deleted flag.
 */
namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class SharedBenefitRequest
    {
        public string OfferingId { get; set; }
        public string PlanName { get; set; }
        public double LocalMinutes { get; set; }
        public double Data { get; set; }
        public double SMS { get; set; }
        public double SocialMedia { get; set; }
        public bool IsDeleted { get; set; }
    }
}
