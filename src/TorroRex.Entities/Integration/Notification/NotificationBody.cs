/*
 * Title and body text of a push notification, both set at construction.
 */
namespace TorroRex.Entities.Integration.Notification
{
    public class NotificationBody
    {
        public string Title { get; set; }
        public string Body { get; set; }

        public NotificationBody(string title, string body)
        {
            Title = title;
            Body = body;
        }
    }
}
