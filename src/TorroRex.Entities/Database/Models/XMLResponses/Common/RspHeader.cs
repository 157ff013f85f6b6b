/*
 * Common header: version, return code and message, all as strings, plus the response time.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.Common
{
    public class RspHeader
    {
        public string Version { get; set; }
        public string ReturnCode { get; set; }
        public string ReturnMsg { get; set; }
        public string RspTime { get; set; }
    }
}
