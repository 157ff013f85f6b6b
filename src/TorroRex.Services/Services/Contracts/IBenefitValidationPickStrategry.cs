/*
 * Declares choosing an IBenefitValidation implementation for a given benefit type.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBenefitValidationPickupStrategy
    {
        IBenefitValidation PickupStrategy(BenefitType type);
    }
}
