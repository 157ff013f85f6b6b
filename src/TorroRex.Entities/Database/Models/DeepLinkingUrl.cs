/*
 * Maps a Page name to its deep-link Url.
 */
namespace TorroRex.Entities.Database.Models
{
    public class DeepLinkingUrl
    {
        public int Id { get; set; }
        public string Page { get; set; }
        public string Url { get; set; }
    }
}
