/*
 * Envelope holding the invoice query response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class QueryInvoice_Rsp
    {
        public QueryInvoiceRspMsg QueryInvoiceRspMsg { get; set; }
    }
}
