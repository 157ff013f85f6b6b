/*
 * Hero package banner with English and Arabic titles, descriptions, button text and images, plus a
 * button URL, price, dates and an active flag.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class HeroPackage
    {
        public int Id { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public string ButtonTitleEN { get; set; }
        public string ButtonTitleAR { get; set; }
        public int ImageIdEn { get; set; }
        public int ImageIdAr { get; set; }
        public string ImageUrlEn { get; set; }
        public string ImageUrlAr { get; set; }
        public string ButtonUrl { get; set; }
        public decimal Price { get; set; }
        public DateTime AddedDate { get; set; }
        /// <summary>
        /// Unlike most models here this date is non-nullable, so it reads DateTime.MinValue until
        /// set.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
        public bool IsActive { get; set; }
    }
}
