/*
 * Wraps the ticket detail result in a property named Return.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class QueryTTDetail_RspReturn
    {
        public QueryTTDetailReturn Return { get; set; }
    }
}
