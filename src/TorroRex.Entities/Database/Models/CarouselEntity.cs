/*
 * A carousel item with a type, English and Arabic titles and images, an optional referenced object
 * and audit fields. Both constructors copy from a CarouselEntityEdit and leave the image URLs and
 * audit fields unset.
 */
using System;
using TorroRex.Entities.API.Models.CarouselModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class CarouselEntity
    {
        public int Id { get; set; }
        public CarouselType Type { get; set; }
        public string TitleEn { get; set; }
        public string TitleAr { get; set; }
        public int? ReferencedObjectId { get; set; }
        public bool IsActive { get; set; }
        public int ImageIdEn { get; set; }
        public int ImageIdAr { get; set; }
        public string ImageUrlEn { get; set; }
        public string ImageUrlAr { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public CarouselEntity()
        {
        }

        /// <summary>
        /// Chains to the one-argument constructor first and then overwrites Type, so the given type
        /// wins over details.Type.
        /// </summary>
        public CarouselEntity(CarouselEntityEdit details, CarouselType type) : this(details)
        {
            Type = type;
        }

        /// <summary>
        /// Copies Id too, so the result can stand for a row that already exists.
        /// </summary>
        public CarouselEntity(CarouselEntityEdit details)
        {
            Id = details.Id;
            Type = details.Type;
            TitleEn = details.TitleEn;
            TitleAr = details.TitleAr;
            ReferencedObjectId = details.ReferencedObjectId;
            IsActive = details.IsActive;
            ImageIdEn = details.EnglishImageId;
            ImageIdAr = details.ArabicImageId;
        }
    }
}
