/*
 * Charge states numbered 0 to 2; NotCharged is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum ChargeStatus
    {
        NotCharged,
        Charged,
        Refunded
    }
}
