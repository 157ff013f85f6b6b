/*
 * Country transfer object with English and Arabic names and a GCC flag, filled from a Country
 * entity or left empty by the parameterless constructor.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.CountryModels
{
    public class CountryDTO
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public bool IsGCCCountry { get; set; }

        public CountryDTO()
        {
        }

        public CountryDTO(Country e)
        {
            Id = e.Id;
            NameEN = e.NameEN;
            NameAR = e.NameAR;
            IsGCCCountry = e.IsGCCCountry;
        }
    }
}
