namespace TorroRex.Entities.Enums
{
    public enum AcquisitionPromoCodeStatus
    {
        Released,
        Activated,
        Applied,
        Canceled,
        Done,
        Pending,
        Used,
        Reserved,
        Paid,
        Cancelled,
        Added,
        Redeemed
    }
}
