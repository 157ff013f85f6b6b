/*
 * One video in the list: its uri, name, link and pictures entry.
 */
namespace TorroRex.Entities.API.Models.VideoAPI
{
    public class VimeoVideo
    {
        public string uri { get; set; }
        public string name { get; set; }
        public string link { get; set; }
        public VimeoPictures pictures { get; set; }
    }
}
