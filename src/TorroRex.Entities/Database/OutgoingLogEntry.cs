/*
 * Log row for one outgoing call: the request and response text, third party, endpoint, URL and
 * method, an optional status code, the creation time and an optional failure flag.
 */
using System;

namespace TorroRex.Entities.Database
{
    public class OutgoingLogEntry
    {
        public int Id { get; set; }
        public string RequestUrl { get; set; }
        public string Request { get; set; }
        public string Response { get; set; }
        public string ThirdParty { get; set; }
        public string EndPoint { get; set; }
        public string Url { get; set; }
        public string Method { get; set; }
        public int? StatusCode { get; set; }
        public DateTime CreationDate { get; set; }
        public bool? IsFail { get; set; }
    }
}
