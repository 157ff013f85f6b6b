/*
 * Order states 0 to 5; Canceled, not New, is the default 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum OrderStatus
    {
        Canceled,
        Failed,
        New,
        InProgress,
        Completed,
        WaitingForProcessing
    }
}
