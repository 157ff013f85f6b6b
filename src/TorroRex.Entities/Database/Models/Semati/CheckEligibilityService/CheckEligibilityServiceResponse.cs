/*
 * Eligibility check response that adds nothing, so only the base code, message and TCN come back.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models.Semati.CheckEligibilityService
{
    public class CheckEligibilityServiceResponse : BaseSematiResponse
    {
    }
}
