/*
 * Full view of an Entertainment entity: it inherits every editable field from EntertainmentRequest
 * and adds the resolved image URLs and the added and modified dates. The constructor is the only
 * way to build it and copies each value straight from the entity, keeping both language variants.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models
{
    public class EntertainmentDTO : EntertainmentRequest
    {
        public string ImageUrlAr { get; set; }
        public string ImageUrlEn { get; set; }
        public string DetailsImageUrlAr { get; set; }
        public string DetailsImageUrlEn { get; set; }
        public string HomeImageUrlAr { get; set; }
        public string HomeImageUrlEn { get; set; }
        public DateTime AddedDate { get; set; }
        /// <summary>
        /// Nullable and copied as-is, so it stays null whenever the entity's value is null.
        /// </summary>
        public DateTime? ModifiedDate { get; set; }

        public EntertainmentDTO(Entertainment entertainment)
        {
            Id = entertainment.Id;
            NameEN = entertainment.NameEN;
            NameAR = entertainment.NameAR;
            Price = entertainment.Price;
            ValidityPeriodAR = entertainment.ValidityPeriodAR;
            ValidityPeriodEN = entertainment.ValidityPeriodEN;
            DetailsAR = entertainment.DetailsAR;
            DetailsEN = entertainment.DetailsEN;
            SubscribeURL = entertainment.SubscribeURL;
            IsActive = entertainment.IsActive;
            // Image ids and image URLs are copied separately; neither is derived from the other
            // here.
            ImageIdAr = entertainment.ImageIdAr;
            ImageIdEn = entertainment.ImageIdEn;
            DetailsImageIdAr = entertainment.DetailsImageIdAr;
            DetailsImageIdEn = entertainment.DetailsImageIdEn;
            HomeImageIdAr = entertainment.HomeImageIdAr;
            HomeImageIdEn = entertainment.HomeImageIdEn;
            // The entity names this EntertainmentType while the inherited property is Type, the
            // one copy here whose names differ.
            Type = entertainment.EntertainmentType;
            ImageUrlAr = entertainment.ImageUrlAr;
            ImageUrlEn = entertainment.ImageUrlEn;
            DetailsImageUrlAr = entertainment.DetailsImageUrlAr;
            DetailsImageUrlEn = entertainment.DetailsImageUrlEn;
            HomeImageUrlAr = entertainment.HomeImageUrlAr;
            HomeImageUrlEn = entertainment.HomeImageUrlEn;
            AddedDate = entertainment.AddedDate;
            ModifiedDate = entertainment.ModifiedDate;
        }
    }
}
