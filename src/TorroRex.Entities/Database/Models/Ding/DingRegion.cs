/*
 * Region code, name and country code.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class DingRegion
    {
        public string RegionCode { get; set; }
        public string RegionName { get; set; }
        public string CountryIso { get; set; }
    }
}
