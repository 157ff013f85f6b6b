/*
 * Email data carrying a client, a report file name and the report content as a stream.
 */
using System.IO;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class SimOrderReportEmailData
    {
        public Client Client { get; set; }
        public string ReportName { get; set; }
        public Stream Report { get; set; }
    }
}
