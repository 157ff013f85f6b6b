/*
 * Bundles the tariff rows with the country and operator lists returned alongside them.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class RoamingTariffDTO
    {
        public IEnumerable<TariffDTO> RoamingTariffs { get; set; }
        public IEnumerable<RoamingCountry> Countries { get; set; }
        public IEnumerable<OperatorDTO> Operators { get; set; }
    }
}
