/*
 * Roaming tariff query adding English and Arabic country and operator filters to the shared paging
 * fields.
 */
namespace TorroRex.Entities.API.WebParams.Base
{
    public class BaseRoamingTariffParameters : WebParameters
    {
        public string CountryEN { get; set; }
        public string CountryAR { get; set; }
        public string OperatorEN { get; set; }
        public string OperatorAR { get; set; }
    }
}
