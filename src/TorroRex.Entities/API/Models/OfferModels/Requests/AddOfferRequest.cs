/*
 * Turns posted offer fields into a new Offer entity through GetOffer.
 */
using TorroRex.Entities.API.Models.OfferModels.Base;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OfferModels.Requests
{
    public class AddOfferRequest : OfferModelBase
    {
        /// <summary>
        /// Returns a fresh Offer on each call; Id and AddedDate are not set here, so they keep
        /// whatever the Offer type gives them.
        /// </summary>
        public Offer GetOffer()
        {
            return new Offer
            {
                TitleEN = TitleEN,
                TitleAR = TitleAR,
                DescriptionEN = DescriptionEN,
                DescriptionAR = DescriptionAR,
                ContentEN = ContentEN,
                ContentAR = ContentAR,
                ActiveStatus = ActiveStatus,
                TeaserImageId = TeaserImageId
            };
        }
    }
}
