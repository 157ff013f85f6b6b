/*
 * Copies the id and every OfferModelBase field from an Offer entity, keeping both languages, and
 * attaches a teaser image URL resolved by the caller.
 */
using TorroRex.Entities.API.Models.OfferModels.Base;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OfferModels.Models
{
    public class OfferModel : OfferModelBase
    {
        public int Id { get; set; }
        public string TeaserImageUrl { get; set; }

        public OfferModel(Offer offer, string teaserImageUrl)
        {
            Id = offer.Id;
            TitleEN = offer.TitleEN;
            TitleAR = offer.TitleAR;
            DescriptionEN = offer.DescriptionEN;
            DescriptionAR = offer.DescriptionAR;
            ContentEN = offer.ContentEN;
            ContentAR = offer.ContentAR;
            ActiveStatus = offer.ActiveStatus;
            TeaserImageId = offer.TeaserImageId;
            // The URL is stored exactly as passed, next to the stored TeaserImageId it was
            // resolved from.
            TeaserImageUrl = teaserImageUrl;
        }
    }
}
