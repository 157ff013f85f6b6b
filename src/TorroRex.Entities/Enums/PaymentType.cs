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
        PostPaidSubscription = PostPaid,
        Postpaid = 11,
        Equals,
        POSTPAID,
        Post_paid,
        HasValue
    }
}
