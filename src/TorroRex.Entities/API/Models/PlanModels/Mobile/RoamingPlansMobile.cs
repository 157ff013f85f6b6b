/*
 * Builds the mobile view of a roaming plan from one SecondaryPlanGridView row, taking Arabic text
 * only for ServiceLanguage.Arabic and English otherwise, and keeping the country and operator ids
 * beside the localized country list.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    public class RoamingPlansMobile : PlansMobile
    {
        public int? CountryId { get; set; }
        public int? OperatorId { get; set; }
        public string RoamingCountries { get; set; }
        public string MainBenefit { get; set; }
        public string Validity { get; set; }

        /// <summary>
        /// plan is read with no null check, so a null row throws.
        /// </summary>
        public RoamingPlansMobile(SecondaryPlanGridView plan, ServiceLanguage language)
        {
            bool arabic = language == ServiceLanguage.Arabic;
            Id = plan.Id;
            OfferingId = plan.OfferingId;
            Name = arabic ? plan.DisplayNameAR : plan.DisplayNameEN;
            Price = plan.Price;
            // A missing validity period becomes 0 days; the sort order after it comes from the
            // row's tag sorting.
            ValidityPeriodInDays = plan.ValidityPeriod ?? 0;
            Sorting = plan.PlanTagSorting;
            CountryId = plan.CountryId;
            OperatorId = plan.OperatorId;
            RoamingCountries = arabic ? plan.RoamingCountriesAR : plan.RoamingCountriesEN;
            MainBenefit = arabic ? plan.MainBenefitAR : plan.MainBenefitEN;
            Validity = arabic ? plan.ValidityPeriodTextAR : plan.ValidityPeriodTextEN;
        }
    }
}
