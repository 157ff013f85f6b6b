namespace TorroRex.Entities.API.Models.DeepLinking
{
    public class DeepLinkingLogRequest
    {
    }
}
