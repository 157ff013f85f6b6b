/*
 * Notification outcomes: Sent is 0, the default, and Error is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum NotificationStatus
    {
        Sent,
        Error
    }
}
