/*
 * Provider with its code, country, names, logo URL and the region codes it covers.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class DingProvider
    {
        public string ProviderCode { get; set; }
        public string CountryIso { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string LogoUrl { get; set; }
        public List<string> RegionCodes { get; set; }
    }
}
