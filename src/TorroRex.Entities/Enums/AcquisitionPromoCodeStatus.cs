namespace TorroRex.Entities.Enums
{
    public enum AcquisitionPromoCodeStatus
    {
        Reserved = 1,
        Paid = 2,
        Released,
        Activated,
        Applied,
        Canceled,
        Done,
        Pending,
        Used,
        Cancelled,
        Added,
        Redeemed
    }
}
