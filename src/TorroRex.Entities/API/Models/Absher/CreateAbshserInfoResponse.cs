/*
 * Verification result for one transaction: its status and the returned person id.
 */
namespace TorroRex.Entities.API.Models.Absher
{
    public class CreateAbshserInfoResponse
    {
        public string TransactionId { get; set; }
        public string VerificationStatus { get; set; }
        public string PersonId { get; set; }
    }
}
