/*
 * Declares a response type for the ticket list that has no members.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class QueryTroubleTicketList_Rsp
    {
    }
}
