/*
 * Number operations: Pick is 0, the default, and Unpick is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum MsisdnOperationType
    {
        Pick,
        Unpick
    }
}
