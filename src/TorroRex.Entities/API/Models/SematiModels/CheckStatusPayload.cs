/*
 * Carries a token and a transaction id returned by a status check.
 */
namespace TorroRex.Entities.API.Models.SematiModels
{
    public class CheckStatusPayload
    {
        public string token { get; set; }
        public string transId { get; set; }
    }
}
