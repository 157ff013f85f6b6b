/*
 * Snake_case lookup body built from LookupRequestDTO by copying its mobile number.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class LookupRequest
    {
        public LookupRequest()
        {
        }

        public LookupRequest(LookupRequestDTO dto)
        {
            mobile_number = dto.MobileNumber;
        }

        public string mobile_number { get; set; }
    }
}
