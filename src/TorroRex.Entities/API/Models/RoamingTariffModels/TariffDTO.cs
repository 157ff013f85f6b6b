/*
 * Turns a bilingual roaming tariff row into a one-language row for display.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class TariffDTO
    {
        public int Id { get; set; }
        public string Country { get; set; }
        public string Operator { get; set; }
        public string Service { get; set; }
        public string Price { get; set; }
        public bool IsGCCCountry { get; set; }

        public TariffDTO(RoamingTariffGridView e, ServiceLanguage language)
        {
            Id = e.Id;
            // Each text takes the Arabic value only for Arabic and the English value for every
            // other language. Id and the GCC flag are copied unchanged.
            Country = language == ServiceLanguage.Arabic ? e.CountryAR : e.CountryEN;
            Operator = language == ServiceLanguage.Arabic ? e.OperatorAR : e.OperatorEN;
            Service = language == ServiceLanguage.Arabic ? e.ServiceAR : e.ServiceEN;
            Price = language == ServiceLanguage.Arabic ? e.PriceAR : e.PriceEN;
            IsGCCCountry = e.IsGCCCountry;
        }
    }
}
