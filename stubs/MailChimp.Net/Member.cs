// Stand-in for the MailChimp.Net library (not served by any registry here): only the members the project calls.
namespace MailChimp.Net.Models
{
    public class Member
    {
    }
}
