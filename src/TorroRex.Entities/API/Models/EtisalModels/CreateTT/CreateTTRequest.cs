/*
 * Outgoing ticket creation request: the mobile number, a numeric channel, client name, the
 * category path from request type down to the second sub-request, title, description and contact
 * number.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.CreateTT
{
    public class CreateTTRequest
    {
        public string MobileNumber { get; set; }
        public short Channel { get; set; }
        public string ClientName { get; set; }
        public string RequestType { get; set; }
        public string LineType { get; set; }
        public string MainRequest { get; set; }
        public string SubRequest1 { get; set; }
        public string SubRequest2 { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ContactNumber { get; set; }
    }
}
