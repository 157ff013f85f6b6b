/*
 * Carousel kinds stored as a short: MobileCampaign 0, Benefits_Banners 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum CarouselType : short
    {
        MobileCampaign,
        Benefits_Banners
    }
}
