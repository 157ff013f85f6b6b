/*
 * Base that gives trouble ticket responses their own response header.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.Common.TroubleTickets
{
    public class BaseTroubleTicketResponseMessage
    {
        public TroubleTicketResponseHeader ResponseHeader { get; set; }
    }
}
