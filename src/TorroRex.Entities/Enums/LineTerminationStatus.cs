/*
 * Termination states numbered 0 to 3; ChooseNewOffer is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum LineTerminationStatus
    {
        ChooseNewOffer,
        Waiting,
        Failed,
        Complete
    }
}
