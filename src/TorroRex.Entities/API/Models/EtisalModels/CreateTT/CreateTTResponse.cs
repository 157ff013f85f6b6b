/*
 * Ticket creation result: a response message and the ticket id.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.CreateTT
{
    public class CreateTTResponse
    {
        public string Response { get; set; }
        public string TicketID { get; set; }
    }
}
