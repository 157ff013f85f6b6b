/*
 * Wraps a list of redeemed benefits for mobile. The list is stored as given, so a null list stays
 * null.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class RedeemedBenefitsHistoryMobile
    {
        public IEnumerable<RedeemedBenefitMobileView> Benefits { get; set; }

        public RedeemedBenefitsHistoryMobile(IEnumerable<RedeemedBenefitMobileView> benefits)
        {
            Benefits = benefits;
        }
    }
}
