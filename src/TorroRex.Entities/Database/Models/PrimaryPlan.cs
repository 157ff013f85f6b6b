/*
 * Describes one primary plan in the catalogue: its offering ids, payment type and validity,
 * several prices, flags for the kind of plan and what it allows, Arabic and English display,
 * benefit and allowance texts, images and audit fields. SimCount is the only member worked out
 * from others; every other value is stored as given.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class PrimaryPlan
    {
        /// <summary>
        /// A string id, kept apart from the integer CRMOfferingId and from Id.
        /// </summary>
        public string OfferingId { get; set; }
        public TorroRex.Entities.Enums.PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public string DisplayNameAR { get; set; }
        public string DisplayNameEN { get; set; }
        /// <summary>
        /// Kept as text, while ValidityPeriod holds a nullable enum; nothing here ties the two
        /// together.
        /// </summary>
        public string MonthlyValidity { get; set; }
        public string ValidityPeriodTextAR { get; set; }
        public string ValidityPeriodTextEN { get; set; }
        public TorroRex.Entities.Enums.ValidityPeriodType? ValidityPeriod { get; set; }
        public decimal Price { get; set; }
        public int Id { get; set; }
        public TorroRex.Entities.Enums.NumberTiers DefaultVanityLevel { get; set; }
        public bool IsNewUserPlan { get; set; }
        public bool SendInitialBalance { get; set; }
        public decimal CreditLimit { get; set; }
        public bool IsBlue { get; set; }
        public int AllowedJuniorCount { get; set; }
        public bool IsJuniorPlan { get; set; }
        public bool IsDataPlan { get; set; }
        public bool IsMultiSimPlan { get; set; }
        public bool IsGuestPlan { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string SecondaryPlanOfferingId { get; set; }
        public string SuppofferId { get; set; }
        public bool HasUnlimitedData { get; set; }
        public bool HasESim { get; set; }
        /// <summary>
        /// ESimPrice and ExtraSimPrice are stored apart from Price and from each other.
        /// </summary>
        public decimal ESimPrice { get; set; }
        public bool IsRealHybrid { get; set; }
        public string OfferingName { get; set; }
        public TorroRex.Entities.Enums.OfferingStatus OfferingStatus { get; set; }
        /// <summary>
        /// Not nullable, so a plan whose expiration was never set holds DateTime.MinValue.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        /// <summary>
        /// IsActive, IsDeleted and OfferingStatus are three separate values, and none is derived
        /// from the others.
        /// </summary>
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsResidentPlan { get; set; }
        public string MainBenefitEN { get; set; }
        public string MainBenefitAR { get; set; }
        public string PlanDetailsEN { get; set; }
        public string PlanDetailsAR { get; set; }
        public string ImageUrlEN { get; set; }
        public string ImageUrlAR { get; set; }
        public int Sorting { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public int CRMOfferingId { get; set; }

        public int FreeSimCount { get; set; }
        public int PaidSimCount { get; set; }
        /// <summary>
        /// Computed on each read, not stored: 1 free and 2 paid SIMs give 3.
        /// </summary>
        public int SimCount => FreeSimCount + PaidSimCount;
        public decimal ExtraSimPrice { get; set; }

        public bool IsZeroPackage { get; set; }

        /// <summary>
        /// Not nullable, unlike OldPrice in NumberCategoryMapping, so it holds 0 unless set.
        /// </summary>
        public decimal OldPrice { get; set; }

        public bool HasDiscount { get; set; }

        /// <summary>
        /// Allowance texts for each language, kept as display strings rather than numbers.
        /// </summary>
        public string DataAllEN { get; set; }
        public string DataAllAR { get; set; }
        public string DataSocialEN { get; set; }
        public string DataSocialAR { get; set; }
        public string VoiceOnNetEN { get; set; }
        public string VoiceOnNetAR { get; set; }
        public string VoiceOffNetEN { get; set; }
        public string VoiceOffNetAR { get; set; }
        public string SMSAmountEN { get; set; }
        public string SMSAmountAR { get; set; }
        public string GigaCoinsEN { get; set; }
        public string GigaCoinsAR { get; set; }
        public string VoiceInternationalEN { get; set; }
        public string VoiceInternationalAR { get; set; }
        /// <summary>
        /// A separate stored amount; nothing here derives it from Price.
        /// </summary>
        public decimal MonthlyCost { get; set; }
    }
}
