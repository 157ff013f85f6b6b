/*
 * One ticket as returned by a list query: id, mobile number, channel, title, description, creation
 * time, and status plus each category level (request type, line type, main request, two
 * sub-requests) in English with an Ar-suffixed Arabic twin. GetTTByIDResponse extends it with a
 * contact number.
 */
using System;

namespace TorroRex.Entities.API.Models.EtisalModels.GetAllTTByNumber
{
    public class GetAllTTByNumberResponse
    {
        public string Id { get; set; }
        public string MobileNumber { get; set; }
        public string Channel { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string StatusAr { get; set; }
        public string RequestType { get; set; }
        public string RequestTypeAr { get; set; }
        public string LineType { get; set; }
        public string LineTypeAr { get; set; }
        public string MainRequest { get; set; }
        public string MainRequestAr { get; set; }
        public string SubRequest1 { get; set; }
        public string SubRequest1Ar { get; set; }
        public string SubRequest2 { get; set; }
        public string SubRequest2Ar { get; set; }
        public DateTime CreationDateTime { get; set; }
    }
}
