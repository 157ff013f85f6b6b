/*
 * Carries the fields for creating a secondary plan: offering id, plan type, a new flag with end
 * date, benefit and comment texts, validity, images, country and operator, allowance and
 * descriptive texts in both languages, discount pricing, router details, payment type, GCC and
 * opt-in settings, an active flag and tag ids. Nullable ints and dates let a request omit a value
 * instead of sending zero or a default date.
 */
using System;
using System.Collections.Generic;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.PlanModels.Categories
{
    public class CreateSecondaryPlanRequest
    {
        public string OfferingId { get; set; }
        public PlanType PlanType { get; set; }
        public bool IsNew { get; set; }
        /// <summary>
        /// IsNew can be true while NewEndDate is left null.
        /// </summary>
        public DateTime? NewEndDate { get; set; }
        public string MainBenefitEN { get; set; }
        public string MainBenefitAR { get; set; }
        public string AdditionalBenefitEN { get; set; }
        public string AdditionalBenefitAR { get; set; }
        public string Comment1EN { get; set; }
        public string Comment2EN { get; set; }
        public string Comment1AR { get; set; }
        public string Comment2AR { get; set; }
        public int? UserId { get; set; }
        /// <summary>
        /// ValidityPeriod pairs with ValidityPeriodType; both are nullable, so either one can be
        /// absent independently of the other.
        /// </summary>
        public int? ValidityPeriod { get; set; }
        public ValidityPeriodType? ValidityPeriodType { get; set; }
        public int? ImageIdEN { get; set; }
        public int? ImageIdAR { get; set; }
        public int? CountryId { get; set; }
        public int? OperatorId { get; set; }
        /// <summary>
        /// These fourteen allowance texts, with DisplayNameEN and DisplayNameAR below, share their
        /// names with the GenericPlanModel fields.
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
        public string PlanDetailsEN { get; set; }
        public string PlanDetailsAR { get; set; }
        public string TariffInformationAR { get; set; }
        public string TariffInformationEN { get; set; }
        public string RoamingCountriesAR { get; set; }
        public string RoamingCountriesEN { get; set; }
        public string AutoPaymentAR { get; set; }
        public string AutoPaymentEN { get; set; }
        public string ProductCardUrl { get; set; }
        public string MonthlyValidity { get; set; }
        public string DisplayNameAR { get; set; }
        public string DisplayNameEN { get; set; }
        public string ValidityPeriodTextAR { get; set; }
        public string ValidityPeriodTextEN { get; set; }
        /// <summary>
        /// OldPrice is a non-nullable decimal, so it reads 0 whenever a request leaves it out, even
        /// when HasDiscount is true.
        /// </summary>
        public bool HasDiscount { get; set; }
        public decimal OldPrice { get; set; }
        /// <summary>
        /// WithRouter comes with an optional router image id, an image URL and a specification
        /// text.
        /// </summary>
        public bool WithRouter { get; set; }
        public int? RouterImageId { get; set; }
        public string RouterImageUrl { get; set; }
        public string RouterSpecification { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool IsGCCPlan { get; set; }
        public string OptInCode { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// PlanTagIdList has no initializer, so it is null unless the request supplies a list.
        /// </summary>
        public List<int> PlanTagIdList { get; set; }
    }
}
