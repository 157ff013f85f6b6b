/*
 * Trouble ticket input: contact number, full name, the category path (request type, line type,
 * main request, two sub-requests), title and description.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.CreateTT
{
    public class CreateEtisalTroubleTicketRequest
    {
        public string ContactNumber { get; set; }
        public string FullName { get; set; }
        public string RequestType { get; set; }
        public string LineType { get; set; }
        public string MainRequest { get; set; }
        public string SubRequest1 { get; set; }
        public string SubRequest2 { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
