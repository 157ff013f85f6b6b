// Stand-in for the MailChimp.Net library (not served by any registry here): a list member's subscription status.
namespace MailChimp.Net.Models
{
    public enum Status
    {
        Undefined,
        Subscribed,
        Unsubscribed,
        Cleaned,
        Pending,
        Transactional,
        Archived
    }
}
