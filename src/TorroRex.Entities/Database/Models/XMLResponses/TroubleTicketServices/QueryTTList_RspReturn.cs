/*
 * Wraps the ticket list result in a property named Return.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class QueryTTList_RspReturn
    {
        public QueryTTListReturn Return { get; set; }
    }
}
