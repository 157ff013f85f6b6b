/*
 * Builds a single-language offer view for mobile clients from an Offer entity and a teaser image
 * URL the caller has already resolved.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OfferModels.Models
{
    public class MobileOfferModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Content { get; set; }
        public string TeaserImageUrl { get; set; }

        public MobileOfferModel(Offer offer, string teaserImageUrl, ServiceLanguage language)
        {
            // Only ServiceLanguage.Arabic selects the AR texts; every other language value falls
            // back to the EN texts, so a new language would read English here.
            bool arabic = language == ServiceLanguage.Arabic;
            Id = offer.Id;
            Title = arabic ? offer.TitleAR : offer.TitleEN;
            Description = arabic ? offer.DescriptionAR : offer.DescriptionEN;
            Content = arabic ? offer.ContentAR : offer.ContentEN;
            TeaserImageUrl = teaserImageUrl;
        }
    }
}
