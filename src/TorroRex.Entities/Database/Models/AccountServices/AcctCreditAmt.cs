/*
 * Credit figures of an account: the limit type, the limit, the remaining credit and the usage, all
 * as whole long amounts.
 */
namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class AcctCreditAmt
    {
        public string CreditLimitType { get; set; }
        public long CreditLimitAmt { get; set; }
        public long TotalRemainCreditAmount { get; set; }
        public long TotalUsageAmount { get; set; }
    }
}
