/*
 * One payment flow state, Initiated, fixed at 0, the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum PaymentFlowStatus
    {
        Initiated = 0
    }
}
