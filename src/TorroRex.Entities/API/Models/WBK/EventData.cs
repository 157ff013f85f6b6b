/*
 * Holds the count of tickets still available for an event.
 */
namespace TorroRex.Entities.API.Models.WBK
{
    public class EventData
    {
        public int available_tickets { get; set; }
    }
}
