namespace TorroRex.Entities.Enums
{
    public enum PaymentStatus
    {
        Pending = 0,
        WAITING,
        Initiated,
        Unconfirmed,
        Paid,
        SUCCESS,
        Succeeded,
        Success,
        Completed,
        Failed,
        FAILED,
        Declined,
        PartiallyPaid,
        Refunded,
        NotRefunded,
        RefundFailed,
        NotAPayment,
        Deleted,
        Reversed,
        Expired,
        RecurringAuthentication,
        TimedOut,
        FAIL,
        Cleared,
        Processing
    }
}
