/*
 * Mobile view of a ticket creation result; a null response yields null TicketID and Message
 * instead of throwing.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.CreateTT
{
    public class MobileCreateTTDTO
    {
        public string TicketID { get; set; }
        public string Message { get; set; }

        public MobileCreateTTDTO(CreateTTResponse response)
        {
            TicketID = response?.TicketID;
            Message = response?.Response;
        }
    }
}
