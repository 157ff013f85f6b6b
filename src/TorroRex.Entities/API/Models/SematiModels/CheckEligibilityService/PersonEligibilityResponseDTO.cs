/*
 * Reports whether the person is eligible and for which subscription type.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService
{
    public class PersonEligibilityResponseDTO
    {
        public bool IsEligible { get; set; }
        public PaymentType SubscriptionType { get; set; }
    }
}
