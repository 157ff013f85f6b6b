/*
 * One past bill file: its bill cycle and the file's name and path.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class HistoryBillFile
    {
        public string BillCycleId { get; set; }
        public string OsmsFileName { get; set; }
        public string OsmsFilePath { get; set; }
    }
}
