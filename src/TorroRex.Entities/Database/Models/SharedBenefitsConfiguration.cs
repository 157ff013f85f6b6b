/*
 * Settings for local minutes, data, SMS and social media for an offering, each held as text rather
 * than a number.
 */
namespace TorroRex.Entities.Database.Models
{
    public class SharedBenefitsConfiguration
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string SocialMedia { get; set; }
        public string Data { get; set; }
        public string LocalMinute { get; set; }
        public string SMS { get; set; }
    }
}
