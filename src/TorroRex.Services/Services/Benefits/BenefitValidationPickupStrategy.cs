/*
 * Maps a benefit type to the validation strategy that checks and cleans a benefit of that type,
 * resolving each strategy from the service provider at call time.
 */
using System;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services.Benefits
{
    public class BenefitValidationPickupStrategy : IBenefitValidationPickupStrategy
    {
        private readonly IServiceProvider _services;

        public BenefitValidationPickupStrategy(IServiceProvider services)
        {
            _services = services;
        }

        public IBenefitValidation PickupStrategy(BenefitType type)
        {
            switch (type)
            {
                // First-participant, limited and wireless-recharge benefits share the voucher
                // rules below; each type not listed in the switch falls to the default case.
                case BenefitType.IN_APP_Games:
                    return _services.GetBenefitExploreValidation();
                case BenefitType.RANDOM_PARTICIPANT:
                    return _services.GetBenefitExperienceValidation();
                case BenefitType.FIRST_PARTICIPANT:
                case BenefitType.LIMITED:
                case BenefitType.WIRELESS_RECHARGE:
                    return _services.GetBenefitVoucherValidation();
                default:
                    // Any unmapped type, including a new enum value with no case here, is rejected
                    // with an invalid-type error.
                    throw new KSAException(KSAExceptionCode.Benefit.InvalidBenefitType);
            }
        }
    }
}
