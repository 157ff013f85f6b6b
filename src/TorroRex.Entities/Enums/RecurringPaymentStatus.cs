/*
 * Recurring payment states fixed at 0 to 4; Pending is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum RecurringPaymentStatus
    {
        Pending = 0,
        Active = 1,
        Completed = 2,
        Failed = 3,
        Cancelled = 4
    }
}
