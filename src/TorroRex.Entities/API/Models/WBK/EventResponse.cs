/*
 * Event reply: a status string and its data block.
 */
namespace TorroRex.Entities.API.Models.WBK
{
    public class EventResponse
    {
        public string status { get; set; }
        public EventData data { get; set; }
    }
}
