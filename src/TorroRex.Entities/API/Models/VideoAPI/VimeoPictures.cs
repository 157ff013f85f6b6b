/*
 * Picture entry of a video: a uri and an active flag.
 */
namespace TorroRex.Entities.API.Models.VideoAPI
{
    public class VimeoPictures
    {
        public string uri { get; set; }
        public bool active { get; set; }
    }
}
