/*
 * History bill file response: the common header plus an array of bill files.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class QueryHistoryBillFileRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public HistoryBillFile[] HistoryBillFileList { get; set; }
    }
}
