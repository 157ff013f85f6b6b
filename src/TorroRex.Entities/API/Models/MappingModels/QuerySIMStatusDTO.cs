/*
 * Flattens SIM status details into a DTO; with null details the strings stay null and SIMStatus
 * falls back to 0, so callers see 0 both for a missing record and for a reported status of 0.
 */
using TorroRex.Entities.Database.Models.InventoryServices;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class QuerySIMStatusDTO
    {
        public string ICCID { get; set; }
        public string IMSI { get; set; }
        public int SIMStatus { get; set; }
        public string ServiceNumber { get; set; }

        public QuerySIMStatusDTO(QuerySIMStatusRspMsgSIMDetails details)
        {
            ICCID = details?.ICCID;
            IMSI = details?.IMSI;
            SIMStatus = details?.SIMStatus ?? 0;
            ServiceNumber = details?.ServiceNumber;
        }
    }
}
