/*
 * Ticket reply with status, code and message strings.
 */
namespace TorroRex.Entities.API.Models.WBK
{
    public class TicketsResponse
    {
        public string status { get; set; }
        public string code { get; set; }
        public string message { get; set; }
    }
}
