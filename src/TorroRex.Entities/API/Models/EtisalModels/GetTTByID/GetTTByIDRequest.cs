/*
 * Request for one ticket, giving a mobile number and a ticket id.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.GetTTByID
{
    public class GetTTByIDRequest
    {
        public string MobileNumber { get; set; }
        public string TicketID { get; set; }
    }
}
