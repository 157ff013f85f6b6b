/*
 * Eight flow states numbered 0 to 7; Finished, not Pending, is 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum BlueFlowStatus
    {
        Finished,
        Pending,
        Success,
        Processing,
        Failure,
        JuniorApprovalStatus,
        NEW,
        DEL
    }
}
