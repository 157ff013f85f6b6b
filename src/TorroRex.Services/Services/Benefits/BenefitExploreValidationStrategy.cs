/*
 * Validation rules for in-app game benefits, picked for that benefit type by the pickup strategy.
 */
using System;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Services.Strategies.Base;

namespace TorroRex.Services.Services.Benefits
{
    // An in-app game: it is played through its game configuration and has no codes to hand out.
    public class BenefitExploreValidationStrategy : BenefitValidationStrategy
    {
        public BenefitExploreValidationStrategy(IServiceProvider services) : base(services)
        {
        }

        public override BenefitWithAttachmentsDetails Validate(BenefitWithAttachmentsDetails benefit)
        {
            // A game benefit cannot be saved without the game configuration it is played through;
            // a null id throws.
            if (benefit.GameConfigurationId == null)
            {
                throw new KSAException(KSAExceptionCode.Benefit.GameConfigurationIsMissing);
            }
            return benefit;
        }

        public override BenefitWithAttachmentsDetails Clear(BenefitWithAttachmentsDetails benefit)
        {
            // Any quantity sent with the benefit is dropped, since no codes are counted for games.
            benefit.AvailableQuantity = null;
            return benefit;
        }
    }
}
