/*
 * Number-pick response message that adds a Result to BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class OperateMsisdnPickRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public OperateMsisdnPickRspMsgResult Result { get; set; }
    }
}
