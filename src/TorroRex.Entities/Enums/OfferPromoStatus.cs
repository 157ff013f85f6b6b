/*
 * Offer promo states 0 to 3; Redeemed, not Added, is 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum OfferPromoStatus
    {
        Redeemed,
        Added,
        Cancelled,
        Used
    }
}
