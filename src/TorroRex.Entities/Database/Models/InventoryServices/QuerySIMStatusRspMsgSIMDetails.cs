/*
 * SIM details: ICCID, IMSI, a numeric status and the service number. Here the service number is a
 * string, unlike the long used for available numbers.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class QuerySIMStatusRspMsgSIMDetails
    {
        public string ICCID { get; set; }
        public string IMSI { get; set; }
        public int SIMStatus { get; set; }
        public string ServiceNumber { get; set; }
    }
}
