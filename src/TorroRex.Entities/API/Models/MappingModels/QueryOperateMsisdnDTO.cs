/*
 * Copies the result code and operation result of an MSISDN pick response; a null result leaves
 * both strings null instead of throwing.
 */
using TorroRex.Entities.Database.Models.InventoryServices;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class QueryOperateMsisdnDTO
    {
        public string ResCode { get; set; }
        public string OperResult { get; set; }

        public QueryOperateMsisdnDTO(OperateMsisdnPickRspMsgResult result)
        {
            ResCode = result?.ResCode;
            OperResult = result?.OperResult;
        }
    }
}
