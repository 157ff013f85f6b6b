/*
 * Maps a call-screen country record to a single-language entry with its country code and offering
 * id.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.CountryModels
{
    public class ScreeningCountryDTO
    {
        public int Id { get; set; }
        public string CountryCode { get; set; }
        public string OfferingId { get; set; }
        public string Name { get; set; }

        public ScreeningCountryDTO(TorroRex.Entities.Database.Models.CallScreen country, ServiceLanguage language)
        {
            Id = country.Id;
            CountryCode = country.CountryCode;
            OfferingId = country.OfferingId;
            // Only English selects NameEN; every other language, Arabic included, gets NameAR.
            Name = language == ServiceLanguage.English ? country.NameEN : country.NameAR;
        }
    }
}
