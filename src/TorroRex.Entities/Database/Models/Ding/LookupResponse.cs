/*
 * Account lookup result with a country code, the normalized account number, and matches in Items.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class LookupResponse : BaseResponse
    {
        public string CountryIso { get; set; }
        public string AccountNumberNormalized { get; set; }
        public List<LookupItem> Items { get; set; }
    }
}
