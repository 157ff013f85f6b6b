/*
 * Outcome of a mobile-number update: a status text and a message.
 */
namespace TorroRex.Entities.API.Models.Absher
{
    public class CreateUpdateMobileResponse
    {
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
