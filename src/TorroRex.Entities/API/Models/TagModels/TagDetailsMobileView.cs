/*
 * Single-language tag view for mobile: the factory copies the id and picks one name.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagDetailsMobileView
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public static TagDetailsMobileView FormTag(Tag tag, ServiceLanguage language)
        {
            // Only Arabic selects NameAR; every other language value gets NameEN.
            bool arabic = language == ServiceLanguage.Arabic;
            return new TagDetailsMobileView
            {
                Id = tag.Id,
                Name = arabic ? tag.NameAR : tag.NameEN
            };
        }
    }
}
