/*
 * Pairs a plan name with the sharing state of each benefit type.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class BenefitDetailsResponse
    {
        public string PlanName { get; set; }
        public List<BenefitDetailsDTO> Details { get; set; }
    }
}
