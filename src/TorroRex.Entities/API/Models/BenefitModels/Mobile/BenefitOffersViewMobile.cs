/*
 * Gathers tags, offer cards, banners and categories for one mobile response. Only Benefits
 * defaults to an empty list; the other three start as null.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.CarouselModels;
using TorroRex.Entities.API.Models.TagModels;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class BenefitOffersViewMobile
    {
        public IEnumerable<TagDetailsMobileView> Tags { get; set; }
        public IEnumerable<BenefitOfferMobile> Benefits { get; set; } = new List<BenefitOfferMobile>();
        public IEnumerable<MobileCarouselEntity> Banners { get; set; }
        public IEnumerable<BenefitCategoryDetailsMobileView> Categories { get; set; }
    }
}
