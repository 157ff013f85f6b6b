/*
 * Lists member details together with one discount percentage for the whole response.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.ReferralCode.ResponseModels
{
    public class MembersDetailsResponse
    {
        public List<MembersDetails> Members { get; set; }
        public int DiscountPercentage { get; set; }
    }
}
