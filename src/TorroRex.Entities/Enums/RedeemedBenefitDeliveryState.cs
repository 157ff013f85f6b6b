/*
 * Delivery state: NOT_STARTED is 0, the default; STARTED is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum RedeemedBenefitDeliveryState
    {
        NOT_STARTED,
        STARTED
    }
}
