/*
 * Copies a region's code, name and country ISO into a transfer object; the empty constructor
 * leaves them null.
 */
using TorroRex.Entities.Database.Models.Ding;

namespace TorroRex.Entities.API.Models.DingModels
{
    public class RegionDto
    {
        public string RegionCode { get; set; }
        public string RegionName { get; set; }
        public string CountryIso { get; set; }

        public RegionDto()
        {
        }

        public RegionDto(DingRegion region)
        {
            RegionCode = region.RegionCode;
            RegionName = region.RegionName;
            CountryIso = region.CountryIso;
        }
    }
}
