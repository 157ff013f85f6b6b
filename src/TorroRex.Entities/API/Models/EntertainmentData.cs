/*
 * Compact, single-language summary of an Entertainment entity: the constructor picks the English
 * or Arabic variant of each localized field.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models
{
    public class EntertainmentData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public string ValidityPeriod { get; set; }
        public string ImageUrl { get; set; }
        public string HomeImageUrl { get; set; }
        public EntertainmentType Type { get; set; }

        public EntertainmentData(Entertainment entertainment, ServiceLanguage language)
        {
            // Any language other than English falls back to the Arabic fields, e.g. English gives
            // NameEN and every other value gives NameAR.
            var english = language == ServiceLanguage.English;
            Id = entertainment.Id;
            Name = english ? entertainment.NameEN : entertainment.NameAR;
            // Price, Id and Type are language-independent and copied directly.
            Price = entertainment.Price;
            ValidityPeriod = english ? entertainment.ValidityPeriodEN : entertainment.ValidityPeriodAR;
            ImageUrl = english ? entertainment.ImageUrlEn : entertainment.ImageUrlAr;
            HomeImageUrl = english ? entertainment.HomeImageUrlEn : entertainment.HomeImageUrlAr;
            Type = entertainment.EntertainmentType;
        }
    }
}
