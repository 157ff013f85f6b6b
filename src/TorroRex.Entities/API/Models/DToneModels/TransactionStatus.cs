/*
 * Transaction states in upper case, numbered by default from zero, CREATED, to six, DECLINED.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public enum TransactionStatus
    {
        CREATED,
        CONFIRMED,
        REJECTED,
        CANCELLED,
        SUBMITTED,
        COMPLETED,
        DECLINED
    }
}
