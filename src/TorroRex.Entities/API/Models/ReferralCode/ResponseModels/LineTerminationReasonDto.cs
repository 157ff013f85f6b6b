/*
 * Pairs a line termination reason's numeric id with its text.
 */
namespace TorroRex.Entities.API.Models.ReferralCode.ResponseModels
{
    public class LineTerminationReasonDto
    {
        public int reasonId { get; set; }
        public string reason { get; set; }
    }
}
