/*
 * SIM status response message that adds an exists flag and SIM details to BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class QuerySIMStatusRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public bool SIMExists { get; set; }
        public QuerySIMStatusRspMsgSIMDetails SIMDetails { get; set; }
    }
}
