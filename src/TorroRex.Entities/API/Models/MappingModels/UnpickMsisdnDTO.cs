/*
 * Pairs the MSISDN the caller supplied with the operation result of the unpick response; the
 * number is kept even when the result is null.
 */
using TorroRex.Entities.Database.Models.InventoryServices;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class UnpickMsisdnDTO
    {
        public string Msisdn { get; set; }
        public string OperResult { get; set; }

        public UnpickMsisdnDTO(string msisdn, OperateMsisdnPickRspMsgResult result)
        {
            Msisdn = msisdn;
            OperResult = result?.OperResult;
        }
    }
}
