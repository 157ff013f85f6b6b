namespace TorroRex.Entities.Enums
{
    // The payment parts were written for several systems and name the same states differently: one value per state.
    public enum PaymentStatus
    {
        Pending = 0,
        WAITING = Pending,
        Initiated = Pending,
        Unconfirmed = Pending,
        Paid = 1,
        SUCCESS = Paid,
        Succeeded = Paid,
        Success = Paid,
        Completed = Paid,
        Cleared = Paid,
        Failed = 2,
        FAILED = Failed,
        Declined = Failed,
        FAIL = Failed,
        PartiallyPaid = 3,
        Refunded = 4,
        NotRefunded = 5,
        RefundFailed = 6,
        NotAPayment = 7,
        Deleted = 8,
        Reversed = 9,
        Expired = 10,
        RecurringAuthentication = 11,
        TimedOut = 12,
        Processing = 14
    }
}
