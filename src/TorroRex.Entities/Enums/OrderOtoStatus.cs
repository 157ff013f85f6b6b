/*
 * Twelve order states numbered 0 to 11 by position; NEW is the default and Failed is 11.
 */
namespace TorroRex.Entities.Enums
{
    public enum OrderOtoStatus
    {
        NEW,
        RECHARGED_SUCCESSFULLY,
        Processing,
        Completed,
        Created,
        Paid,
        PickedUp,
        OutForDelivery,
        Delivered,
        Returned,
        Canceled,
        Failed
    }
}
