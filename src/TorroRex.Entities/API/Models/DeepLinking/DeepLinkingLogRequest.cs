/*
 * Data for logging a deep-link visit: the MSISDN, page and URL.
 */
namespace TorroRex.Entities.API.Models.DeepLinking
{
    public class DeepLinkingLogRequest
    {
        public string Msisdn { get; set; }
        public string Page { get; set; }
        public string Url { get; set; }
    }
}
