/*
 * Carries the outcome of a shared-benefit check as an action status.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class SharedBenefitValidationDTO
    {
        public ActionStatus Status { get; set; }
    }
}
