/*
 * Wraps the list of mobile primary plans, with an optional disclaimer, an offer message and the
 * lowest prices per plan kind.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    public class PrimaryPlansResponse
    {
        public List<PrimaryPlanMobile> Items { get; set; }
        public string DisclaimerMSG { get; set; }
        public OfferMessage OfferMessage { get; set; }
        public decimal? PrepaidLowestPrice { get; set; }
        public decimal? PostpaidLowestPrice { get; set; }
        public decimal? DataPlansLowsetPrice { get; set; }

        public PrimaryPlansResponse(List<PrimaryPlanMobile> plans)
        {
            // Only Items is set, keeping the given list reference; the message fields and the
            // nullable lowest prices stay null until the caller fills them.
            Items = plans;
        }
    }
}
