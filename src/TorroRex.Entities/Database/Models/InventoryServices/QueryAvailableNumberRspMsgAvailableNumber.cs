namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class QueryAvailableNumberRspMsgAvailableNumber
    {
    }
}
