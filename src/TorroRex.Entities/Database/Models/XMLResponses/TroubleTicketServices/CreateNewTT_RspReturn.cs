/*
 * Wraps the ticket creation result in a property named Return.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class CreateNewTT_RspReturn
    {
        public CreateNewTTReturn Return { get; set; }
    }
}
