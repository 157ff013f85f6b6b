/*
 * Balance transfer input made of the receiving number and an optional denomination id.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class TransferBalanceRequest
    {
        public string TransfereeMsisdn { get; set; }
        public int? TransferDenominationId { get; set; }
    }
}
