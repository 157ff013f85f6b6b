/*
 * Envelope holding the history bill file response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class QueryHistoryBillFile_Rsp
    {
        public QueryHistoryBillFileRspMsg QueryHistoryBillFileRspMsg { get; set; }
    }
}
