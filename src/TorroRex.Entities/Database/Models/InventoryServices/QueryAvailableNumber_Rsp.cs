/*
 * Outer envelope holding a single QueryAvailableNumberRspMsg.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class QueryAvailableNumber_Rsp
    {
        public QueryAvailableNumberRspMsg QueryAvailableNumberRspMsg { get; set; }
    }
}
