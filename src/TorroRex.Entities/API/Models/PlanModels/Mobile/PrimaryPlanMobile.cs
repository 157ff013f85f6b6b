/*
 * Maps a PrimaryPlan to the mobile view, choosing Arabic text for ServiceLanguage.Arabic and
 * English otherwise, and marking whether it is the caller's current plan. A null plan is
 * tolerated: strings become null, numbers zero, flags false and PaymentType Prepaid. The
 * parameterless constructor leaves every property for the caller or a serializer to set.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    public class PrimaryPlanMobile
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string MainBenefit { get; set; }
        public string Validity { get; set; }
        public string ImageUrl { get; set; }
        public decimal Price { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public bool IsDataPlan { get; set; }
        public bool HasESim { get; set; }
        public decimal ESimPrice { get; set; }
        public bool IsCurrentPlan { get; set; }
        public int FreeSimCount { get; set; }
        public int PaidSimCount { get; set; }
        public int SimCount { get; set; }
        /// <summary>
        /// Neither constructor sets this flag, so it stays false until assigned.
        /// </summary>
        public bool HasActivePromoDiscount { get; set; }

        public PrimaryPlanMobile()
        {
        }

        public PrimaryPlanMobile(PrimaryPlan plan, ServiceLanguage language, bool isCurrentPlan)
        {
            bool arabic = language == ServiceLanguage.Arabic;
            Id = plan?.Id ?? 0;
            OfferingId = plan?.OfferingId;
            Name = arabic ? plan?.NameAR : plan?.NameEN;
            DisplayName = arabic ? plan?.DisplayNameAR : plan?.DisplayNameEN;
            MainBenefit = arabic ? plan?.MainBenefitAR : plan?.MainBenefitEN;
            Validity = arabic ? plan?.ValidityPeriodTextAR : plan?.ValidityPeriodTextEN;
            ImageUrl = arabic ? plan?.ImageUrlAR : plan?.ImageUrlEN;
            Price = plan?.Price ?? 0;
            // A null plan falls back to Prepaid here, whereas PrimaryPlanGridView falls back to
            // Unknown.
            PaymentType = plan?.PaymentType ?? PaymentType.Prepaid;
            IsHybrid = plan?.IsHybrid ?? false;
            IsDataPlan = plan?.IsDataPlan ?? false;
            HasESim = plan?.HasESim ?? false;
            ESimPrice = plan?.ESimPrice ?? 0;
            IsCurrentPlan = isCurrentPlan;
            FreeSimCount = plan?.FreeSimCount ?? 0;
            PaidSimCount = plan?.PaidSimCount ?? 0;
            // Computed once from the two counts, e.g. 1 free and 2 paid give 3; later changes to
            // either count do not update it.
            SimCount = FreeSimCount + PaidSimCount;
        }
    }
}
