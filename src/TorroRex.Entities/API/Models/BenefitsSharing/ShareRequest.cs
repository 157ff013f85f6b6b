/*
 * Asks to share benefits with another number, giving its nickname and the amount for each benefit
 * type.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class ShareRequest
    {
        public string TransfereeMsisdn { get; set; }
        public string TransfereeNickName { get; set; }
        public List<BenefitDto> Benefits { get; set; }
    }
}
