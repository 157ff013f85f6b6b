/*
 * Turns a stored carousel record into the language-specific item sent to mobile clients, choosing
 * title and image by language while copying id, type and referenced object id unchanged.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.CarouselModels
{
    public class MobileCarouselEntity
    {
        public int Id { get; set; }
        public CarouselType Type { get; set; }
        public string Title { get; set; }
        public string ImageUrl { get; set; }
        public int? ReferencedObjectId { get; set; }

        public MobileCarouselEntity(CarouselEntity entity, ServiceLanguage language)
        {
            // Only English selects the En fields; every other language, including any added later,
            // gets the Arabic title and image.
            bool english = language == ServiceLanguage.English;
            Id = entity.Id;
            Type = entity.Type;
            Title = english ? entity.TitleEn : entity.TitleAr;
            ImageUrl = english ? entity.ImageUrlEn : entity.ImageUrlAr;
            ReferencedObjectId = entity.ReferencedObjectId;
        }
    }
}
