/*
 * A social media entry with English and Arabic names, its link and the link to its icon.
 */
namespace TorroRex.Entities.Database.Models
{
    public class SocialMediaLookup
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string Url { get; set; }
        public string IconUrl { get; set; }
    }
}
