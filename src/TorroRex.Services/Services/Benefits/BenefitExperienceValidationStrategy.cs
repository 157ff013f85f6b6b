using System;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Services.Strategies.Base;

namespace TorroRex.Services.Services.Benefits
{
    // A random-participant experience: its codes come from the imported sheet, so no quantity is kept.
    public class BenefitExperienceValidationStrategy : BenefitValidationStrategy
    {
        public BenefitExperienceValidationStrategy(IServiceProvider services) : base(services)
        {
        }

        public override BenefitWithAttachmentsDetails Validate(BenefitWithAttachmentsDetails benefit)
        {
            return benefit;
        }

        public override BenefitWithAttachmentsDetails Clear(BenefitWithAttachmentsDetails benefit)
        {
            benefit.AvailableQuantity = null;
            return benefit;
        }
    }
}
