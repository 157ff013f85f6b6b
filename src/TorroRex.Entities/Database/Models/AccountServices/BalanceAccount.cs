/*
 * An account's id, its total balance as a long, and its credit figures.
 */
namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class BalanceAccount
    {
        public string AcctId { get; set; }
        public long TotalBalance { get; set; }
        public AcctCreditAmt AcctCreditAmt { get; set; }
    }
}
