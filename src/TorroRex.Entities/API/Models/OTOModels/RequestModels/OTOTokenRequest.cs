/*
 * Token refresh request holding only the refresh token given to its constructor.
 */
namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class OTOTokenRequest : BaseOTORequest
    {
        public string RefreshToken { get; set; }

        public OTOTokenRequest(string refreshToken)
        {
            RefreshToken = refreshToken;
        }
    }
}
