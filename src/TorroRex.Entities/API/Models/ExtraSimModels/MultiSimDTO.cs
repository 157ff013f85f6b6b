/*
 * Summarises a line's extra and junior SIMs. The long constructor chains to the short one, which
 * sets MSISDN and junior fields, then adds extra SIM counts, price, offering id, latest order id
 * and main SIM info.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ExtraSimModels
{
    public class MultiSimDTO
    {
        public int FreeSimCount { get; set; }
        public decimal ExtraSimPrice { get; set; }
        public decimal JuniorSimPrice { get; set; }
        public string MSISDN { get; set; }
        public int ExtraSimsCount { get; set; }
        public int AllowedExtraSimCount { get; set; }
        public int JuniorSimsCount { get; set; }
        public string MultiSimPlanOfferingId { get; set; }
        public string JuniorSimPlanOfferingId { get; set; }
        public string JuniorSimPlanName { get; set; }
        public int? LatestExtraSimOrderId { get; set; }

        public MultiSimDTO()
        {
        }

        public MultiSimDTO(string msisdn, int extraSimsCount, PrimaryPlan mainSimPrimaryPlan, PrimaryPlan multiSimPrimaryPlan, OtoOrder latestExtraSimOrder, int juniorSimsCount, PrimaryPlan juniorSimPrimaryPlan, ServiceLanguage language)
            : this(msisdn, juniorSimsCount, juniorSimPrimaryPlan, language)
        {
            ExtraSimsCount = extraSimsCount;
            // Remaining slots, never negative: e.g. SimCount 3 with 1 extra SIM gives 2; with 3 or
            // more extra SIMs it gives 0.
            AllowedExtraSimCount = mainSimPrimaryPlan.SimCount > extraSimsCount ? mainSimPrimaryPlan.SimCount - extraSimsCount : 0;
            // Same clamp for free SIMs: FreeSimCount 1 with 0 extra SIMs gives 1 free, with 1 or
            // more gives 0.
            FreeSimCount = mainSimPrimaryPlan.FreeSimCount > extraSimsCount ? mainSimPrimaryPlan.FreeSimCount - extraSimsCount : 0;
            // A missing multi-SIM plan gives price 0 and a null offering id; mainSimPrimaryPlan,
            // by contrast, must be non-null.
            ExtraSimPrice = multiSimPrimaryPlan?.Price ?? 0;
            MultiSimPlanOfferingId = multiSimPrimaryPlan?.OfferingId;
            LatestExtraSimOrderId = latestExtraSimOrder?.Id;
            MainSimInfo = new MainSimInfoDTO { MSISDN = msisdn, PrimaryPlan = mainSimPrimaryPlan };
        }

        public MultiSimDTO(string msisdn, int juniorSimsCount, PrimaryPlan juniorSimPrimaryPlan, ServiceLanguage language)
        {
            MSISDN = msisdn;
            JuniorSimsCount = juniorSimsCount;
            JuniorSimPrice = juniorSimPrimaryPlan?.Price ?? 0;
            JuniorSimPlanOfferingId = juniorSimPrimaryPlan?.OfferingId;
            // Arabic picks NameAR; every other language, not only English, picks NameEN.
            JuniorSimPlanName = language == ServiceLanguage.Arabic ? juniorSimPrimaryPlan?.NameAR : juniorSimPrimaryPlan?.NameEN;
        }

        public MainSimInfoDTO MainSimInfo { get; set; }
    }
}
