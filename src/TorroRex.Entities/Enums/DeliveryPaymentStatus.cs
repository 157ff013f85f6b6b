namespace TorroRex.Entities.Enums
{
    public enum DeliveryPaymentStatus
    {
        Completed,
        Cleared,
        Paid,
        COMPLETED,
        Confirmed,
        PAID,
        CASH,
        Succeeded,
        Unpaid,
        Failed
    }
}
