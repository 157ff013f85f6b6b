/*
 * Copies the account Id, code, payment type, bill cycle type and status from a BSS account-info
 * response. A null response or account leaves every field null.
 */
using TorroRex.Entities.Database.Models.XMLResponses.AccountServices;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AccountInformationDTO
    {
        public string AcctId { get; set; }
        public string AcctCode { get; set; }
        public string PaymentType { get; set; }
        public string BillCycleType { get; set; }
        public string Status { get; set; }

        public AccountInformationDTO(QueryAcctInfoRspMsg response)
        {
            AcctId = response?.Account?.AcctId;
            // AccountKey receives the same value as AcctId.
            AccountKey = response?.Account?.AcctId;
            AcctCode = response?.Account?.AcctCode;
            PaymentType = response?.Account?.PaymentType;
            BillCycleType = response?.Account?.BillCycleType?.ToString();
            Status = response?.Account?.Status;
        }
        public string AccountKey { get; set; }
    }
}
