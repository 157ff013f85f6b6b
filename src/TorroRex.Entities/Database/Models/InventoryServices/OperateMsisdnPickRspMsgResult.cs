/*
 * Pick result made of a result code and an operation result string.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class OperateMsisdnPickRspMsgResult
    {
        public string ResCode { get; set; }
        public string OperResult { get; set; }
    }
}
