namespace TorroRex.Entities.Enums
{
    public enum CarouselType
    {
        MobileCampaign,
        Benefits_Banners
    }
}
