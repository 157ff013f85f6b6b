/*
 * Asks for a verification result by transaction id, with an access token.
 */
namespace TorroRex.Entities.API.Models.Absher
{
    public class CreateAbshserInfoRequest
    {
        public string TransactionId { get; set; }
        public string AccessToken { get; set; }
    }
}
