/*
 * Reply to a verification start: service, transaction id, status and an app deep link.
 */
namespace TorroRex.Entities.API.Models.Absher
{
    public class CreateAbsherVerificationResponse
    {
        public string ServiceName { get; set; }
        public string TransactionId { get; set; }
        public string BoarderId { get; set; }
        public string AbsherIndividualAppDeepLink { get; set; }
        public string RequestStatus { get; set; }
    }
}
