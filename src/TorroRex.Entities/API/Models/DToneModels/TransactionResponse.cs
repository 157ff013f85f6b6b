/*
 * Full transaction reply in snake_case: id, external id, status, product, retail price and the
 * credited mobile number.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class TransactionResponse
    {
        public long id { get; set; }
        public string external_id { get; set; }
        public DToneStatus status { get; set; }
        public DToneTransactionProduct product { get; set; }
        public DTonePrices prices { get; set; }
        public CreditPartyIdentifier credit_party_identifier { get; set; }
    }
}
