/*
 * Number porting outcomes 0 to 2; Completed is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum MNPStatus
    {
        Completed,
        Cancelled,
        Rejected
    }
}
