/*
 * One available number, held as a long, with its level.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class QueryAvailableNumberRspMsgAvailableNumber
    {
        public long ServiceNumber { get; set; }
        public int Level { get; set; }
    }
}
