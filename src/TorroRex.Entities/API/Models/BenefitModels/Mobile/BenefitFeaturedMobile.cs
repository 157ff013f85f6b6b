/*
 * Reduces a featured benefit to a mobile card in one language: its name, teaser text, type, price
 * and teaser images.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class BenefitFeaturedMobile
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DescriptionTeaser { get; set; }
        public BenefitType Type { get; set; }
        public decimal? Price { get; set; }
        public IEnumerable<AttachmentMobileView> TeaserImages { get; set; }

        public BenefitFeaturedMobile(BenefitMobileView benefit, ServiceLanguage language)
        {
            // Only Arabic selects the Arabic name and teaser; every other language gets the
            // English ones.
            bool arabic = language == ServiceLanguage.Arabic;
            Id = benefit.Id;
            Name = arabic ? benefit.NameAR : benefit.NameEN;
            DescriptionTeaser = arabic ? benefit.DescriptionTeaserAR : benefit.DescriptionTeaserEN;
            Type = benefit.Type;
            Price = benefit.Price;
            // Takes the same teaser image collection as the source view, not a copy.
            TeaserImages = benefit.TeaserImages;
        }
    }
}
