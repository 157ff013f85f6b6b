/*
 * One ticket's serial number, title, description, status and accept time, all kept as strings, so
 * status and time are not parsed here.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class TroubleTicketInfo
    {
        public string SerialNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string AcceptTime { get; set; }
    }
}
