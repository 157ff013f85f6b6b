/*
 * Redeemed benefit kinds 0 to 2; AVAILABLE is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum RedeemedBenefitType
    {
        AVAILABLE,
        WON,
        PARTICIPATING
    }
}
