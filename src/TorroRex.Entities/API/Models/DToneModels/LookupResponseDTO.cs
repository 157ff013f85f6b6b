/*
 * Renames a lookup reply into operator id, operator name and country code.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class LookupResponseDTO
    {
        public LookupResponseDTO()
        {
        }

        public LookupResponseDTO(LookupResponse response)
        {
            OperatorId = response.id;
            OperatorName = response.name;
            // CountryCode is null when the reply has no country; the identified flag is not kept.
            CountryCode = response.country?.iso_code;
        }

        public long OperatorId { get; set; }
        public string OperatorName { get; set; }
        public string CountryCode { get; set; }
    }
}
