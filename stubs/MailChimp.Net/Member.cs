// Stand-in for the MailChimp.Net library (not served by any registry here): only the members the project calls.
using System.Collections.Generic;

namespace MailChimp.Net.Models
{
    public class Member
    {
        public string Id { get; set; }
        public string EmailAddress { get; set; }
        public string ListId { get; set; }
        public Status Status { get; set; }
        public Status StatusIfNew { get; set; }
        public Dictionary<string, object> MergeFields { get; set; } = new Dictionary<string, object>();
        public List<MemberTag> Tags { get; set; } = new List<MemberTag>();
    }
}
