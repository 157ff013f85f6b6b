/*
 * Outer envelope holding a single OperateMsisdnPickRspMsg.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class OperateMsisdn_pick_Rsp
    {
        public OperateMsisdnPickRspMsg OperateMsisdnPickRspMsg { get; set; }
    }
}
