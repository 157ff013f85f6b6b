namespace TorroRex.Entities.API.Models.WebsiteMetadataModels
{
    public class WebsiteMetadataDTO
    {
    }
}
