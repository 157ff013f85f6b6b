namespace TorroRex.Entities.Enums
{
    public enum PromoCodeUsageContext
    {
        Acquisition,
        Offers,
        Both
    }
}
