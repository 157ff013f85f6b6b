/*
 * Validation rules for benefits that hand out a counted number of codes, picked for those types by
 * the pickup strategy.
 */
using System;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Services.Strategies.Base;

namespace TorroRex.Services.Services.Benefits
{
    // First-participant, limited and wireless-recharge benefits: as many codes are made as the quantity says.
    public class BenefitVoucherValidationStrategy : BenefitValidationStrategy
    {
        public BenefitVoucherValidationStrategy(IServiceProvider services) : base(services)
        {
        }

        public override BenefitWithAttachmentsDetails Validate(BenefitWithAttachmentsDetails benefit)
        {
            // A missing quantity or one below 1 is rejected: 0 throws, while 1 and higher pass.
            if (benefit.AvailableQuantity == null || benefit.AvailableQuantity < 1)
            {
                throw new KSAException(KSAExceptionCode.Benefit.AvailableQuantityIsMissing);
            }
            return benefit;
        }

        public override BenefitWithAttachmentsDetails Clear(BenefitWithAttachmentsDetails benefit)
        {
            // The quantity is kept as given, since it sets how many codes are made.
            return benefit;
        }
    }
}
