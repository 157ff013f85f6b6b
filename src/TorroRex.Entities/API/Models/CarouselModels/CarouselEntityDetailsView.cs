/*
 * Shows one stored carousel entry in full, with both image ids and both image URLs.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.CarouselModels
{
    public class CarouselEntityDetailsView
    {
        public int Id { get; set; }
        public CarouselType Type { get; set; }
        public string TitleEn { get; set; }
        public string TitleAr { get; set; }
        public int? ReferencedObjectId { get; set; }
        public bool IsActive { get; set; }
        public int EnglishImageId { get; set; }
        public int ArabicImageId { get; set; }
        public string ImageUrlEn { get; set; }
        public string ImageUrlAr { get; set; }

        /// <summary>
        /// Renames ImageIdEn and ImageIdAr to EnglishImageId and ArabicImageId, the names
        /// CarouselEntityEdit uses, so a client can send the same ids back in an edit. The URLs are
        /// copied as stored.
        /// </summary>
        public CarouselEntityDetailsView(CarouselEntity entity)
        {
            Id = entity.Id;
            Type = entity.Type;
            TitleEn = entity.TitleEn;
            TitleAr = entity.TitleAr;
            ReferencedObjectId = entity.ReferencedObjectId;
            IsActive = entity.IsActive;
            EnglishImageId = entity.ImageIdEn;
            ArabicImageId = entity.ImageIdAr;
            ImageUrlEn = entity.ImageUrlEn;
            ImageUrlAr = entity.ImageUrlAr;
        }
    }
}
