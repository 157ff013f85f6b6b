/*
 * Transfer states with explicit numbers from 0, Submitted, to 5, Failed.
 */
namespace TorroRex.Entities.API.Models.DingModels
{
    public enum DingTransactionStatus
    {
        Submitted = 0,
        Processing = 1,
        Complete = 2,
        Cancelling = 3,
        Cancelled = 4,
        Failed = 5
    }
}
