/*
 * Condenses a lookup reply to its country, normalized account number and distinct provider codes.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.Database.Models.Ding;

namespace TorroRex.Entities.API.Models.DingModels
{
    public class LookupResponseDTO
    {
        public string CountryIso { get; set; }
        public string AccountNumber { get; set; }
        public List<string> ProviderCodes { get; set; }

        public LookupResponseDTO()
        {
        }

        public LookupResponseDTO(LookupResponse response)
        {
            CountryIso = response.CountryIso;
            AccountNumber = response.AccountNumberNormalized;
            // A null Items list yields an empty list, and duplicate codes collapse; items with
            // codes A, B, A give two codes.
            ProviderCodes = (response.Items ?? new List<LookupItem>()).Select(x => x.ProviderCode).Distinct().ToList();
        }
    }
}
