/*
 * Incoming country data with the same fields as CountryDTO.
 */
namespace TorroRex.Entities.API.Models.CountryModels
{
    public class CountryRequest
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public bool IsGCCCountry { get; set; }
    }
}
