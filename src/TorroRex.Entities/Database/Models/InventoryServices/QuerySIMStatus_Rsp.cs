/*
 * Outer envelope holding a single QuerySIMStatusRspMsg.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class QuerySIMStatus_Rsp
    {
        public QuerySIMStatusRspMsg QuerySIMStatusRspMsg { get; set; }
    }
}
