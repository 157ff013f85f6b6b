/*
 * Two categories: Other is 0, the default, and MicroPromotion is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum OffersForYouCategory
    {
        Other,
        MicroPromotion
    }
}
