/*
 * Entertainment offer with English and Arabic names, price, validity, details, a subscribe URL, an
 * active flag and a type. It keeps an image id and an image URL for each of three placements
 * (list, details and home) in each language.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Entertainment
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public decimal Price { get; set; }
        public string ValidityPeriodAR { get; set; }
        public string ValidityPeriodEN { get; set; }
        public string DetailsAR { get; set; }
        public string DetailsEN { get; set; }
        public string SubscribeURL { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// The image ids are non-nullable ints, so an unset image reads 0.
        /// </summary>
        public int ImageIdAr { get; set; }
        public int ImageIdEn { get; set; }
        public int DetailsImageIdAr { get; set; }
        public int DetailsImageIdEn { get; set; }
        public int HomeImageIdAr { get; set; }
        public int HomeImageIdEn { get; set; }
        /// <summary>
        /// The URLs are stored apart from the ids above, and nothing in this class keeps an id and
        /// its URL in step.
        /// </summary>
        public string ImageUrlAr { get; set; }
        public string ImageUrlEn { get; set; }
        public string DetailsImageUrlAr { get; set; }
        public string DetailsImageUrlEn { get; set; }
        public string HomeImageUrlAr { get; set; }
        public string HomeImageUrlEn { get; set; }
        public EntertainmentType EntertainmentType { get; set; }
    }
}
