/*
 * Returns a stored deep-link entry's page and URL; the constructor copies both and throws on a
 * null entry.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.DeepLinking
{
    public class DeepLinkingUrlResponse
    {
        public string Page { get; set; }
        public string Url { get; set; }

        public DeepLinkingUrlResponse(DeepLinkingUrl deepLinkingUrl)
        {
            Page = deepLinkingUrl.Page;
            Url = deepLinkingUrl.Url;
        }
    }
}
