/*
 * Checks a benefit submission before a concrete strategy handles it. ValidateBenefit is the entry
 * point: it runs the shared checks in ValidateDetails, then the subclass's Clear, then the
 * subclass's Validate, and returns the same object it received. The shared checks cover the
 * English and Arabic texts, the game configuration link and the dates. Each failure throws a
 * KSAException with a benefit error code, so the first problem found stops the run.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;

namespace TorroRex.Services.Strategies.Base
{
    public abstract class BenefitValidationStrategy: BaseService, IBenefitValidation
    {
        protected BenefitValidationStrategy(IServiceProvider services): base(services)
        {
        }

        public BenefitWithAttachmentsDetails ValidateBenefit(BenefitWithAttachmentsDetails benefit)
        {
            ValidateDetails(benefit);
            // Clear runs after the shared checks and before Validate, so the subclass check sees
            // the benefit as Clear left it; the value Validate returns is discarded and the caller
            // gets the input instance.
            Clear(benefit);
            Validate(benefit);
            return benefit;
        }

        public abstract BenefitWithAttachmentsDetails Validate(BenefitWithAttachmentsDetails benefit);

        public abstract BenefitWithAttachmentsDetails Clear(BenefitWithAttachmentsDetails benefit);

        /// <summary>
        ///  Validate benefit for both English and arabic also dates and some other details 
        /// </summary>
        protected virtual void ValidateDetails(BenefitWithAttachmentsDetails details)
        {
            ValidateModel(details.BenefitEN, ServiceLanguage.English);

            ValidateModel(details.BenefitAR, ServiceLanguage.Arabic);

            // Only an IN_APP_Games benefit may point at a game configuration; a benefit of any
            // other type with a GameConfigurationId set is rejected.
            if (details.Type != BenefitType.IN_APP_Games && details.GameConfigurationId != null)
            {
                throw new KSAException(KSAExceptionCode.Benefit.BenefitCanNotHaveGameTypeWithCampaignBenefitType);
            }

            // An unset DateTime holds DateTime.MinValue, so a start date left at its default fails
            // here.
            if (details.StartDate <= DateTime.MinValue)
            {
                throw new KSAException(KSAExceptionCode.Benefit.StartDateIsMissing);
            }

            // If EndDate is null, the lifted comparison yields false, so an open-ended benefit
            // passes this check and is judged only by the IsIndefinite rule below.
            if (details.StartDate > details.EventDate || details.StartDate > details.EndDate)
            {
                throw new KSAException(KSAExceptionCode.Benefit.StartDateIsMissing);
            }

            if (!details.IsIndefinite && details.EndDate == null)
            {
                throw new KSAException(KSAExceptionCode.Benefit.EndDateIsMissing);
            }
        }

        /// <summary>
        /// Checks Name, Description, DescriptionTeaser and Location in that order and throws on the
        /// first that is null, empty or whitespace; the language description is appended in
        /// brackets so the error shows which translation is incomplete.
        /// </summary>
        private void ValidateModel(BenefitModel model, ServiceLanguage language)
        {
            if (String.IsNullOrWhiteSpace(model.Name))
            {
                throw new KSAException(KSAExceptionCode.Benefit.NameIsMissing, $"({language.GetDescription()})");
            }

            if (String.IsNullOrWhiteSpace(model.Description))
            {
                throw new KSAException(KSAExceptionCode.Benefit.DescriptionIsMissing, $"({language.GetDescription()})");
            }

            if (String.IsNullOrWhiteSpace(model.DescriptionTeaser))
            {
                throw new KSAException(KSAExceptionCode.Benefit.DescriptionTeaserIsMissing, $"({language.GetDescription()})");
            }

            if (String.IsNullOrWhiteSpace(model.Location))
            {
                throw new KSAException(KSAExceptionCode.Benefit.LocationIsMissing, $"({language.GetDescription()})");
            }
        }

        private void ValidateEmail(BenefitEmailView email)
        {
            if (String.IsNullOrWhiteSpace(email.IntroEN) ||
                String.IsNullOrWhiteSpace(email.IntroAR)
                )
            {
                throw new KSAException(KSAExceptionCode.Benefit.BenefitEmailIsMissing);
            }

            if (String.IsNullOrWhiteSpace(email.InstructionTitleEN) ||
                String.IsNullOrWhiteSpace(email.InstructionTitleAR) ||
                String.IsNullOrWhiteSpace(email.InstructionDescriptionEN) ||
                String.IsNullOrWhiteSpace(email.InstructionDescriptionAR))
            {
                throw new KSAException(KSAExceptionCode.Benefit.BenefitEmailIsMissing);
            }
        }
    }
}
