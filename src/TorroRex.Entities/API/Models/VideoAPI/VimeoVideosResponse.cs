using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.VideoAPI
{
    // The video API's list of videos, in the names it answers with.
    public class VimeoVideosResponse
    {
        public int total { get; set; }
        public int page { get; set; }
        public int per_page { get; set; }
        public VimeoPaging paging { get; set; }
        public List<VimeoVideo> data { get; set; }
    }
}
