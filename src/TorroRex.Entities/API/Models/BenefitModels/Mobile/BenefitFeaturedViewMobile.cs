/*
 * Holds the list of featured benefits for mobile, which is empty rather than null by default.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class BenefitFeaturedViewMobile
    {
        public IEnumerable<BenefitFeaturedMobile> Benefits { get; set; } = new List<BenefitFeaturedMobile>();
    }
}
