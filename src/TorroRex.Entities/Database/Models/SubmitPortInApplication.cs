/*
 * Port-in input holding the current number, the current operator id and an OTP code.
 */
namespace TorroRex.Entities.Database.Models
{
    public class SubmitPortInApplication
    {
        public string CurrentMsisdn { get; set; }
        public int CurrentOperatorId { get; set; }
        public string OtpCode { get; set; }
    }
}
