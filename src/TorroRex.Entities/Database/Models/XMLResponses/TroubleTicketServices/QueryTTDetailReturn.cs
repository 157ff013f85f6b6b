/*
 * Adds the ticket's details, as one info record, to the common trouble ticket response fields.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class QueryTTDetailReturn : TorroRex.Entities.Database.Models.XMLResponses.Common.TroubleTickets.BaseTroubleTicketResponseMessage
    {
        public TroubleTicketInfo Message { get; set; }
    }
}
