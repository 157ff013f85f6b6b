/*
 * Describes a current share: a phone number and nickname, the amount shared for each benefit type,
 * and whether the share can be edited.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class CurrentShareDTO
    {
        public string PhoneNumber { get; set; }
        public string NickName { get; set; }
        public List<BenefitDetails> Benefits { get; set; }
        public bool CanEdit { get; set; }
    }
}
