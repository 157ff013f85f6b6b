/*
 * Group operations fixed at 1 and 3; no member holds 2.
 */
namespace TorroRex.Entities.Enums
{
    public enum BlueGroupOperationType
    {
        Subscription = 1,
        Cancellation = 3
    }
}
