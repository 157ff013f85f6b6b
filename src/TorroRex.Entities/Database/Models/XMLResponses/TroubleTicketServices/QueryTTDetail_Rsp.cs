/*
 * Declares a response type for ticket details that has no members.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class QueryTTDetail_Rsp
    {
    }
}
