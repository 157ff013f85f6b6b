/*
 * Porting states numbered 0 to 3; SalesOrderCreated is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum NumberPortingStatus
    {
        SalesOrderCreated,
        InProgress,
        Completed,
        Rejected
    }
}
