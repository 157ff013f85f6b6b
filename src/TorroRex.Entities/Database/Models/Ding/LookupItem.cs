/*
 * Lookup match: a provider code and a region code.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class LookupItem
    {
        public string ProviderCode { get; set; }
        public string RegionCode { get; set; }
    }
}
