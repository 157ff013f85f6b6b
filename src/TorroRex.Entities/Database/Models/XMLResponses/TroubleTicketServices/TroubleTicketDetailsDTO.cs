/*
 * Copies a ticket's serial number, title, description, status and accept time as strings.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class TroubleTicketDetailsDTO
    {
        public string SerialNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string AcceptTime { get; set; }

        public TroubleTicketDetailsDTO()
        {
        }

        /// <summary>
        /// A null info gives an object whose fields are all null instead of throwing.
        /// </summary>
        public TroubleTicketDetailsDTO(TroubleTicketInfo info)
        {
            SerialNumber = info?.SerialNumber;
            Title = info?.Title;
            Description = info?.Description;
            Status = info?.Status;
            AcceptTime = info?.AcceptTime;
        }
    }
}
