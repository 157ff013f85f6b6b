/*
 * Activation states numbered 0 to 4 in order; NotStarted is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum ActivateClientStatus
    {
        NotStarted,
        Initiated,
        Completed,
        Failed,
        Denied
    }
}
