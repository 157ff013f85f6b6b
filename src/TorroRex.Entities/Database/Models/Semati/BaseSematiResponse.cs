/*
 * Base for Semati responses, holding a numeric code, a message and a TCN.
 */
namespace TorroRex.Entities.Database.Models.Semati
{
    public class BaseSematiResponse
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public string TCN { get; set; }
    }
}
