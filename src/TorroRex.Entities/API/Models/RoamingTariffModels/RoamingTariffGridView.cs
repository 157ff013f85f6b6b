/*
 * Holds one roaming tariff row: country, operator, service and price in English and Arabic, the
 * optional country and operator ids, and the GCC flag. TariffDTO reads it to build a one-language
 * row.
 */
namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class RoamingTariffGridView
    {
        public int Id { get; set; }
        public int? CountryId { get; set; }
        public int? OperatorId { get; set; }
        public string CountryEN { get; set; }
        public string CountryAR { get; set; }
        public string OperatorEN { get; set; }
        public string OperatorAR { get; set; }
        public string ServiceEN { get; set; }
        public string ServiceAR { get; set; }
        public string PriceEN { get; set; }
        public string PriceAR { get; set; }
        public bool IsGCCCountry { get; set; }
    }
}
