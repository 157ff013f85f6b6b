/*
 * Snake_case body for creating a transfer, built from an app request plus an external id supplied
 * by the caller.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class CreateTransactionDto
    {
        public CreateTransactionDto()
        {
        }

        public CreateTransactionDto(CreateTransactionRequest request, string operatorTcn)
        {
            external_id = operatorTcn;
            product_id = request.ProductId;
            // Only the mobile number goes into credit_party_identifier; the request's ProductPrice
            // is not carried over.
            credit_party_identifier = new CreditPartyIdentifier { mobile_number = request.MobileNumber };
        }

        public string external_id { get; set; }
        public long product_id { get; set; }
        public CreditPartyIdentifier credit_party_identifier { get; set; }
    }
}
