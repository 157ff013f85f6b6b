/*
 * Ticket input with a sub-request, contact number, description, content type, an integer rating
 * and feedback text.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.CreateTT
{
    public class CreateTroubleTicketRequest
    {
        public string SubRequest { get; set; }
        public string ContactNumber { get; set; }
        public string Description { get; set; }
        public string ContentType { get; set; }
        public int Rating { get; set; }
        public string FeedBack { get; set; }
    }
}
