/*
 * Builds the mobile view of an add-on plan from one SecondaryPlanGridView row. It fills the shared
 * PlansMobile fields and the add-on fields, taking Arabic text only for ServiceLanguage.Arabic and
 * English for any other language. The plan row must not be null, while a null categories sequence
 * is allowed.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TorroRex.Entities.API.Models.PlanModels.Tags;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    public class AddonsMobile : PlansMobile
    {
        public PlanType PlanType { get; set; }
        public string MainBenefit { get; set; }
        public string Data { get; set; }
        public decimal DataAmount { get; set; }
        public string Validity { get; set; }
        public string ImageUrl { get; set; }
        public bool IsNew { get; set; }
        public bool HasDiscount { get; set; }
        public decimal? OldPrice { get; set; }
        public int? PlanTagId { get; set; }
        public List<int> CategoryIdList { get; set; }

        public AddonsMobile(SecondaryPlanGridView plan, IEnumerable<PlanCategoryTagView> categories, ServiceLanguage language)
        {
            bool arabic = language == ServiceLanguage.Arabic;
            Id = plan.Id;
            OfferingId = plan.OfferingId;
            Name = arabic ? plan.DisplayNameAR : plan.DisplayNameEN;
            Price = plan.Price;
            // A missing validity period becomes 0 days.
            ValidityPeriodInDays = plan.ValidityPeriod ?? 0;
            // Sort order comes from the tag's sorting on this row, not from the plan itself.
            Sorting = plan.PlanTagSorting;
            PlanType = plan.PlanType;
            MainBenefit = arabic ? plan.MainBenefitAR : plan.MainBenefitEN;
            Data = arabic ? plan.DataAllAR : plan.DataAllEN;
            // The amount is always taken from the English data text, whatever the language: the
            // first number, with an optional decimal part.
            var amount = Regex.Match(plan.DataAllEN ?? "", @"\d+(\.\d+)?");
            // Parsed with the invariant culture so the dot is the decimal separator; e.g. "10.5
            // GB" gives 10.5, while text with no digits or a null text gives 0.
            DataAmount = amount.Success ? decimal.Parse(amount.Value, CultureInfo.InvariantCulture) : 0;
            Validity = arabic ? plan.ValidityPeriodTextAR : plan.ValidityPeriodTextEN;
            ImageUrl = arabic ? plan.ImageUrlAR : plan.ImageUrlEN;
            IsNew = plan.IsNew;
            HasDiscount = plan.HasDiscount;
            OldPrice = plan.OldPrice;
            PlanTagId = plan.PlanTagId;
            // Takes each link's PlanCategoryId, keeping duplicates; a null sequence gives an empty
            // list.
            CategoryIdList = categories?.Select(c => c.PlanCategoryId).ToList() ?? new List<int>();
        }
    }
}
