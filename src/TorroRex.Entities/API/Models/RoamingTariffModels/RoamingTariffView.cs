/*
 * Presents a stored roaming tariff with English and Arabic texts for country, operator, service
 * and price. Unlike the grid view, it carries no GCC flag.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class RoamingTariffView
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

        public RoamingTariffView()
        {
        }

        /// <summary>
        /// Copies each field one-to-one from the entity, and nullable country and operator ids pass
        /// through as null. The parameterless constructor leaves everything null or zero for
        /// binding.
        /// </summary>
        public RoamingTariffView(RoamingTariff e)
        {
            Id = e.Id;
            CountryId = e.CountryId;
            OperatorId = e.OperatorId;
            CountryEN = e.CountryEN;
            CountryAR = e.CountryAR;
            OperatorEN = e.OperatorEN;
            OperatorAR = e.OperatorAR;
            ServiceEN = e.ServiceEN;
            ServiceAR = e.ServiceAR;
            PriceEN = e.PriceEN;
            PriceAR = e.PriceAR;
        }
    }
}
