/*
 * Holds fixed lists of cache key strings, each a prefix and a name joined by a colon.
 */
namespace TorroRex.Entities.Constants
{
    public static class AppConstants
    {
        public static readonly string[] ALL_CACHE_KEY =
        {
            "FAQ:faq-all",
            "Operator:operator-all#",
            "Country:get-all#",
            "Nationality:get-all#",
            "product:product-all#",
            "Website:website-metadata",
            "GlobalSettings:get-all",
            "RoamingTarrif:RoamingTarrif-all",
            "Entertainment:entertainment-all#",
            "Mapping:mapping-all"
        };

        /// <summary>
        /// Built by string concatenation, so each enum value adds its member name. For example,
        /// CarouselType.MobileCampaign gives "Carousel:carousel-mobile-entity#MobileCampaign".
        /// </summary>
        public static readonly System.Collections.Generic.List<string> ALL_Carousel_CACHE_KEY = new System.Collections.Generic.List<string>
        {
            "Carousel:carousel-mobile-entity#" + Enums.CarouselType.MobileCampaign,
            "Carousel:carousel-mobile-entity#" + Enums.CarouselType.Benefits_Banners
        };
    }
}
