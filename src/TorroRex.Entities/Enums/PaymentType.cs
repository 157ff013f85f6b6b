namespace TorroRex.Entities.Enums
{
    // The parts name prepaid and postpaid in several ways: one value each, and prepaid is the default.
    public enum PaymentType
    {
        Prepaid = 0,
        MonthlyBill,
        Value,
        FixedBill,
        Subscription,
        OneTime,
        Unknown,
        Contract,
        Postpaid = 11,
        PrePaid = Prepaid,
        PostPaid = Postpaid,
        PostPaidSubscription = Postpaid,
        POSTPAID = Postpaid,
        Post_paid = Postpaid
    }
}
