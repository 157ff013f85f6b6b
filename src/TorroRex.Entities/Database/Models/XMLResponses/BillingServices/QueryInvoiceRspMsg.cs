/*
 * Invoice query response: the common header plus an array of invoices.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class QueryInvoiceRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public InvoiceInfo[] InvoiceInfo { get; set; }
    }
}
