/*
 * Wraps a numeric result code together with a token and transaction payload.
 */
namespace TorroRex.Entities.API.Models.SematiModels
{
    public class CheckStatusResponse
    {
        public int code { get; set; }
        public CheckStatusPayload payload { get; set; }
    }
}
