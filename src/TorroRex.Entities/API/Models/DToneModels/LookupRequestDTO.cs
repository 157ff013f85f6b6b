/*
 * App-side lookup request carrying one mobile number.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class LookupRequestDTO
    {
        public string MobileNumber { get; set; }
    }
}
