/*
 * Carries an edit to an existing tariff: the Id to target, optional country and operator ids, and
 * bilingual service and price texts.
 */
namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class UpdateRoamingTariffModel
    {
        public int Id { get; set; }
        public int? CountryId { get; set; }
        public int? OperatorId { get; set; }
        public string ServiceEN { get; set; }
        public string ServiceAR { get; set; }
        public string PriceEN { get; set; }
        public string PriceAR { get; set; }
    }
}
