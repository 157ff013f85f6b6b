namespace TorroRex.Entities.Enums
{
    // The parts name a paid order in several ways: one value. CASH stays the invoice's own, read by its recharge.
    public enum DeliveryPaymentStatus
    {
        Completed,
        Confirmed,
        CASH,
        Unpaid,
        Failed,
        Cleared = Completed,
        Paid = Completed,
        COMPLETED = Completed,
        PAID = Completed,
        Succeeded = Completed
    }
}
