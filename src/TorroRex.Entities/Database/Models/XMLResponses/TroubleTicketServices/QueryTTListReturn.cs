/*
 * Adds the ticket list, with its count and entries, to the common trouble ticket response fields.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class QueryTTListReturn : TorroRex.Entities.Database.Models.XMLResponses.Common.TroubleTickets.BaseTroubleTicketResponseMessage
    {
        public TroubleTicketList Message { get; set; }
    }
}
