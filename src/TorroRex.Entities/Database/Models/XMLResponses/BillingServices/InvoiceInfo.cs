/*
 * One invoice: number, bill cycle, total and open amounts as whole numbers, its dates kept as
 * strings, and its status.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class InvoiceInfo
    {
        public string InvoiceNo { get; set; }
        public string BillCycleId { get; set; }
        public long InvoiceAmount { get; set; }
        public long OpenAmount { get; set; }
        public string InvoiceDate { get; set; }
        public string DueDate { get; set; }
        public string SettleDate { get; set; }
        public string Status { get; set; }
    }
}
