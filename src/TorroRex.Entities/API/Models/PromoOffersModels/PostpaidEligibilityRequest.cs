/*
 * Carries a subscriber number and a national ID for a postpaid eligibility check, with no behavior
 * of its own.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.ITGModels;

namespace TorroRex.Entities.API.Models.PromoOffersModels
{
    public class PostpaidEligibilityRequest
    {
        public string msisdn { get; set; }
        public string nationalId { get; set; }
    }
}
