/*
 * Collects the fields sent to create a primary plan: names, display names, benefits, details and
 * image URLs in both languages, payment and hybrid settings, price and credit limit, validity, a
 * vanity level, a set of flags, an eSIM price, a sort order and an optional user id.
 * UpdatePrimaryPlanRequest inherits all of these and adds the Id.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class CreatePrimaryPlanRequest
    {
        public string OfferingId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string DisplayNameEN { get; set; }
        public string DisplayNameAR { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public bool IsRealHybrid { get; set; }
        public decimal Price { get; set; }
        public decimal CreditLimit { get; set; }
        /// <summary>
        /// ValidityPeriod is nullable, so a request may leave it out; the two text fields after it
        /// hold the wording in each language.
        /// </summary>
        public ValidityPeriodType? ValidityPeriod { get; set; }
        public string ValidityPeriodTextEN { get; set; }
        public string ValidityPeriodTextAR { get; set; }
        public string MonthlyValidity { get; set; }
        public string MainBenefitEN { get; set; }
        public string MainBenefitAR { get; set; }
        public string PlanDetailsEN { get; set; }
        public string PlanDetailsAR { get; set; }
        public string ImageUrlEN { get; set; }
        public string ImageUrlAR { get; set; }
        public NumberTiers DefaultVanityLevel { get; set; }
        public bool IsActive { get; set; }
        public bool IsNewUserPlan { get; set; }
        public bool IsResidentPlan { get; set; }
        public bool SendInitialBalance { get; set; }
        public bool IsBlue { get; set; }
        public bool IsJuniorPlan { get; set; }
        public bool IsDataPlan { get; set; }
        public bool IsMultiSimPlan { get; set; }
        public bool IsGuestPlan { get; set; }
        /// <summary>
        /// Names another offering by its id string; PrimaryPlanGridView exposes the same value.
        /// </summary>
        public string SecondaryPlanOfferingId { get; set; }
        public bool HasUnlimitedData { get; set; }
        public bool HasESim { get; set; }
        /// <summary>
        /// A plain decimal that defaults to 0 when not sent, set independently of HasESim.
        /// </summary>
        public decimal ESimPrice { get; set; }
        public int Sorting { get; set; }
        /// <summary>
        /// Nullable, so the user id may be omitted.
        /// </summary>
        public int? UserId { get; set; }
    }
}
