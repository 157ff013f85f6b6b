/*
 * Asks for a bill file by number and bill cycle id.
 */
namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class BillFileRequest
    {
        public string Msisdn { get; set; }
        public string BillCycleId { get; set; }
    }
}
