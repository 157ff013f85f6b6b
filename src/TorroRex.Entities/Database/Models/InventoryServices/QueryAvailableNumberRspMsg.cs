/*
 * Available-number response message that adds an array of numbers to BaseResponseMessage. The
 * array may be null.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class QueryAvailableNumberRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public QueryAvailableNumberRspMsgAvailableNumber[] AvailableNumberList { get; set; }
    }
}
