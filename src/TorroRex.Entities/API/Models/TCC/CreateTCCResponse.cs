/*
 * Reply with a numeric code, a Tcn string and a message.
 */
namespace TorroRex.Entities.API.Models.TCC
{
    public class CreateTCCResponse
    {
        public int Code { get; set; }
        public string Tcn { get; set; }
        public string Message { get; set; }
    }
}
