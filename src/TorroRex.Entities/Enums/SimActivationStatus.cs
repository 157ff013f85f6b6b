/*
 * Activation states 0 to 6; Succeeded, not Open, is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum SimActivationStatus
    {
        Succeeded,
        Failed,
        Activated,
        Cancelled,
        Open,
        Completed,
        Deactivated
    }
}
