/*
 * Error response body holding only a message string.
 */
namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class EtisalBadResponse
    {
        public string Message { get; set; }
    }
}
