/*
 * Data for the check-health report email: the client plus a title and a direction string.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class CheckHealthReportEmailData
    {
        public Client Client { get; set; }
        public string Title { get; set; }
        public string Direction { get; set; }
    }
}
