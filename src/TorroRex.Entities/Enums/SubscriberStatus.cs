/*
 * Subscriber states 0 to 4; Active is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum SubscriberStatus
    {
        Active,
        Deactivated,
        STATUS_1401,
        Terminated,
        Canceled
    }
}
