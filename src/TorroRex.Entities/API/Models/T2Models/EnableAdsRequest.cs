/*
 * A phone number and a flag saying whether ads are allowed.
 */
namespace TorroRex.Entities.API.Models.T2Models
{
    public class EnableAdsRequest
    {
        public string PhoneNumber { get; set; }
        public bool Allow { get; set; }
    }
}
