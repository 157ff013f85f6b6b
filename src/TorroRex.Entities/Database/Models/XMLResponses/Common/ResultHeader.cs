/*
 * Result header with a version, a numeric result code and a description.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.Common
{
    public class ResultHeader
    {
        public string Version { get; set; }
        public int ResultCode { get; set; }
        public string ResultDesc { get; set; }
    }
}
