/*
 * Account fields from the account query: ids, payment type, optional bill cycle type, status and a
 * whole-number credit limit.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.AccountServices
{
    public class QueryAcctInfoAccount
    {
        public string AcctId { get; set; }
        public string AcctCode { get; set; }
        public string PaymentType { get; set; }
        public int? BillCycleType { get; set; }
        public string Status { get; set; }
        public long CreditLimit { get; set; }
    }
}
