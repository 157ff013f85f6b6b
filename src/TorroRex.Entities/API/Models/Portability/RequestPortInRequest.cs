/*
 * Carries a token, an optional order id and a list of ICCID strings for a port-in request.
 */
namespace TorroRex.Entities.API.Models.Portability
{
    public class RequestPortInRequest
    {
        public string IAMToken { get; set; }
        public int? OrderId { get; set; }
        public System.Collections.Generic.List<string> ICCID { get; set; }
    }
}
