/*
 * Adds an access token string to the shared BaseOTOResponse fields.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class OTOTokenResponse : BaseOTOResponse
    {
        public string AccessToken { get; set; }
    }
}
