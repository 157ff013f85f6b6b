/*
 * Four paging link strings from a video list reply: next, previous, first and last.
 */
namespace TorroRex.Entities.API.Models.VideoAPI
{
    public class VimeoPaging
    {
        public string next { get; set; }
        public string previous { get; set; }
        public string first { get; set; }
        public string last { get; set; }
    }
}
