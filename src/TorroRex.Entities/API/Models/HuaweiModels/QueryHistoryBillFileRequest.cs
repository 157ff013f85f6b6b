/*
 * Names a bill file by an account id and a bill cycle id, both strings.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class QueryHistoryBillFileRequest
    {
        public string AccountId { get; set; }
        public string BillCycleId { get; set; }
    }
}
