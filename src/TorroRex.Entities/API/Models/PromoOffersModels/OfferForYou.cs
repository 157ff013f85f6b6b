/*
 * Builds a flat offer view from an external offer record by copying its id, text and price, and by
 * mapping its free-text category onto a fixed enumeration.
 */
using System;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PromoOffersModels
{
    public class OfferForYou
    {
        public string Id { get; set; }
        public string NameEn { get; set; }
        public string NameAr { get; set; }
        public string Benefits { get; set; }
        public string BenefitsAr { get; set; }
        public decimal Price { get; set; }
        public OffersForYouCategory MappedCategory { get; set; }

        public OfferForYou(ITGOffer offer)
        {
            Id = offer.offerId;
            NameEn = offer.name;
            NameAr = offer.name;
            Benefits = offer.description;
            BenefitsAr = offer.description;
            Price = offer.price;
            // Parsing ignores letter case, so a category that matches a member in any casing maps
            // to it. An unknown, empty or null category falls back to Other instead of throwing.
            MappedCategory = Enum.TryParse<OffersForYouCategory>(offer.category, true, out var category) ? category : OffersForYouCategory.Other;
        }
    }
}
