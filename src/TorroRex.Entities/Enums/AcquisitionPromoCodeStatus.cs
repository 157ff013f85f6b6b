namespace TorroRex.Entities.Enums
{
    public enum AcquisitionPromoCodeStatus
    {
        Reserved = 1,
        Paid = 2
    }
}
