/*
 * Promo code plan kinds: Primary 0, Offering 1, Secondary 2.
 */
namespace TorroRex.Entities.Enums
{
    public enum PromoCodePlanType
    {
        Primary,
        Offering,
        Secondary
    }
}
