/*
 * Ticket operations fixed at 1 and 2; Modify is 2, unlike OperateType's 3.
 */
namespace TorroRex.Entities.Enums
{
    public enum TroubleTicketOperationType
    {
        Add = 1,
        Modify = 2
    }
}
