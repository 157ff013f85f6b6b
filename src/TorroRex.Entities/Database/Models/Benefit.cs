/*
 * A benefit offered to clients, with English and Arabic texts, price, dates, quantity, category
 * and display flags. FromBenefitDetails builds one by setting Type first and then calling
 * UpdateProperties, which copies the other editable fields. UpdateProperties does not copy Type,
 * so a later edit keeps the original, and IsDifferentUpdateType lets a caller compare it.
 * ValidateForRedeemBenefit throws when the benefit is not open at the current UTC time.
 */
using System;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.Enums;
namespace TorroRex.Entities.Database.Models
{
    public class Benefit
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public bool IsActive { get; set; }

        public BenefitType Type { get; set; }

        public BenefitStatus Status { get; set; }

        public string DescriptionEN { get; set; }

        public string DescriptionAR { get; set; }

        public decimal? Price { get; set; }

        public bool? IsLimitedToOneUser { get; set; }

        public bool IsRandomWinnerSelection { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool IsDeleted { get; set; }

        public int? GameConfigurationId { get; set; }

        public string DescriptionTeaserEN { get; set; }

        public string DescriptionTeaserAR { get; set; }

        public string LocationEN { get; set; }

        public string LocationAR { get; set; }

        public DateTime? EventDate { get; set; }

        public int? AvailableQuantity { get; set; }

        public BenefitCategory Category { get; set; }

        public bool IsFeatured { get; set; }

        public bool IsShownToGuests { get; set; }

        public bool IsNotWorbBrirero { get; set; }

        public static Benefit FromBenefitDetails(BenefitWithAttachmentsDetails details)
        {
            var benefit = new Benefit { Type = details.Type };
            benefit.UpdateProperties(details);
            return benefit;
        }

        public void UpdateProperties(BenefitWithAttachmentsDetails details)
        {
            // details.BenefitEN and details.BenefitAR are dereferenced directly, so both must be
            // present.
            NameEN = details.BenefitEN.Name;
            NameAR = details.BenefitAR.Name;
            DescriptionEN = details.BenefitEN.Description;
            DescriptionAR = details.BenefitAR.Description;
            DescriptionTeaserEN = details.BenefitEN.DescriptionTeaser;
            DescriptionTeaserAR = details.BenefitAR.DescriptionTeaser;
            LocationEN = details.BenefitEN.Location;
            LocationAR = details.BenefitAR.Location;
            Status = details.Status;
            // IsActive is derived from Status on every update, so this method cannot leave the two
            // out of step.
            IsActive = details.Status == BenefitStatus.Active;
            Price = details.Price;
            StartDate = details.StartDate;
            EventDate = details.EventDate;
            // An indefinite benefit gets a null EndDate even when the details carry a date, and
            // ValidateForRedeemBenefit treats null as having no end.
            EndDate = details.IsIndefinite ? null : details.EndDate;
            AvailableQuantity = details.AvailableQuantity;
            GameConfigurationId = details.GameConfigurationId;
            Category = details.Category;
            IsFeatured = details.IsFeatured;
            IsShownToGuests = details.IsShownToGuests;
            IsNotWorbBrirero = details.IsNotWorbBrirero;
            IsLimitedToOneUser = details.IsLimitedToOneUser;
            IsRandomWinnerSelection = details.IsRandomWinnerSelection;
        }

        public bool IsDifferentUpdateType(BenefitType type)
        {
            return Type != type;
        }

        public bool IsRandomSelection()
        {
            return IsRandomWinnerSelection;
        }

        public void ValidateForRedeemBenefit()
        {
            // Open means not deleted, Active, already started and, if an end exists, not yet
            // ended; the end instant itself counts as ended. For example, a StartDate of exactly
            // now passes, but an EndDate of exactly now fails.
            if (IsDeleted || Status != BenefitStatus.Active || StartDate > DateTime.UtcNow || (EndDate != null && EndDate <= DateTime.UtcNow))
            {
                throw new KSAException(KSAExceptionCode.Benefit.Benefit_NotAvailable);
            }
        }
    }
}
