/*
 * Adds the new ticket's serial number to the common trouble ticket response fields.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class CreateNewTTReturn : TorroRex.Entities.Database.Models.XMLResponses.Common.TroubleTickets.BaseTroubleTicketResponseMessage
    {
        public string SerialNumber { get; set; }
    }
}
