/*
 * Maps a social media lookup row to a single-language view, choosing its name by language.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SocialMediaDto
{
    public class SocialMediaLookupDto
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string Url { get; set; }
        public string IconUrl { get; set; }

        /// <summary>
        /// Leaves every property null or zero.
        /// </summary>
        public SocialMediaLookupDto()
        {
        }

        public SocialMediaLookupDto(SocialMediaLookup e, ServiceLanguage language)
        {
            // Only Arabic picks NameAR; English and any other language value fall back to NameEN.
            Name = language == ServiceLanguage.Arabic ? e.NameAR : e.NameEN;
            Id = e.Id;
            Url = e.Url;
            IconUrl = e.IconUrl;
        }
    }
}
