namespace TorroRex.Entities.Enums
{
    public enum PaymentType
    {
        MonthlyBill,
        Value,
        FixedBill,
        Subscription,
        OneTime,
        Prepaid,
        PostPaid,
        Unknown,
        PrePaid,
        Contract,
        PostPaidSubscription,
        Postpaid,
        Equals,
        POSTPAID,
        Post_paid,
        HasValue
    }
}
