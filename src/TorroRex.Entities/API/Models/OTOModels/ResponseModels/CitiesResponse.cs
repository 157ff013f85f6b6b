/*
 * Response carrying a list of cities in its Orders property.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class CitiesResponse : BaseOTOResponse
    {
        public List<OTOCity> Orders { get; set; }
    }
}
