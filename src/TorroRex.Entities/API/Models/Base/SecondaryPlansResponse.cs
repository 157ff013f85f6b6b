/*
 * Wraps a list of mobile add-ons together with their primary plan. The constructor sets only
 * Items, so PrimaryPlanId stays 0 and PrimaryOfferingId stays null until a caller sets them.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.PlanModels.Mobile;

namespace TorroRex.Entities.API.Models.Base
{
    public class SecondaryPlansResponse
    {
        public IEnumerable<AddonsMobile> Items { get; set; }
        public int PrimaryPlanId { get; set; }
        public string PrimaryOfferingId { get; set; }

        public SecondaryPlansResponse(List<AddonsMobile> items)
        {
            Items = items;
        }
    }
}
