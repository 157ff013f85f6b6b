/*
 * Pairs a country name with an operator name. The constructor sets both, and there is no
 * parameterless constructor.
 */
namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class OperatorDTO
    {
        public string Country { get; set; }
        public string Operator { get; set; }

        public OperatorDTO(string country, string @operator)
        {
            Country = country;
            Operator = @operator;
        }
    }
}
