// Stand-in for the MailChimp.Net library (not served by any registry here): a tag on a list member.
namespace MailChimp.Net.Models
{
    public class MemberTag
    {
        public string Name { get; set; }
    }
}
