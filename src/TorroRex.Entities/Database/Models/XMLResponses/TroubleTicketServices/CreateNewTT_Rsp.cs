/*
 * Declares a response type for ticket creation that has no members.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class CreateNewTT_Rsp
    {
    }
}
