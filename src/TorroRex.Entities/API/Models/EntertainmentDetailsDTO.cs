/*
 * Single-language detail view of an entertainment item, built from an entity that may be null.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models
{
    // Empty when no active entertainment matches.
    public class EntertainmentDetailsDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public string ValidityPeriod { get; set; }
        public string Details { get; set; }
        public string DetailsImageUrl { get; set; }
        public string SubscribeURL { get; set; }
        public string Language { get; set; }
        public EntertainmentType Type { get; set; }

        public EntertainmentDetailsDTO(Entertainment entertainment, ServiceLanguage language, string languageCode)
        {
            // Set before the null check so the language code is returned even when there is no
            // entity.
            Language = languageCode;
            if (entertainment == null)
            {
                // With a null entity every other property keeps its default: null strings, zero Id
                // and Price, and the enum's default Type.
                return;
            }
            // Non-English languages take the Arabic text and image URL; for example English picks
            // DetailsEN and DetailsImageUrlEn.
            var english = language == ServiceLanguage.English;
            Id = entertainment.Id;
            Name = english ? entertainment.NameEN : entertainment.NameAR;
            Price = entertainment.Price;
            ValidityPeriod = english ? entertainment.ValidityPeriodEN : entertainment.ValidityPeriodAR;
            Details = english ? entertainment.DetailsEN : entertainment.DetailsAR;
            DetailsImageUrl = english ? entertainment.DetailsImageUrlEn : entertainment.DetailsImageUrlAr;
            SubscribeURL = entertainment.SubscribeURL;
            Type = entertainment.EntertainmentType;
        }
    }
}
