/*
 * Reshapes the external service's snake_case confirmation reply into PascalCase fields.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class ConfirmationTransactionDTO
    {
        public ConfirmationTransactionDTO()
        {
        }

        public ConfirmationTransactionDTO(ConfirmationTransactionResponse response)
        {
            TransactionId = response.id;
            ExternalId = response.external_id;
            // Keeps only the status message text, and is null when the reply carries no status
            // object.
            Status = response.status?.message;
        }

        public long TransactionId { get; set; }
        public string ExternalId { get; set; }
        public string Status { get; set; }
    }
}
