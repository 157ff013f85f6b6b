/*
 * Maps OTO order statuses, several of which can name the same stage, onto the app's smaller set of
 * order statuses with one switch expression.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Extensions
{
    public static class OrderStatusExtensions
    {
        // OTO's delivery status as the app shows an order's progress.
        public static OrderStatus MapOtoStatus(this OrderOtoStatus status)
        {
            // New and Created both become New, and Paid becomes WaitingForProcessing; a status
            // with no arm, including one added to OrderOtoStatus later, becomes Failed instead of
            // throwing.
            return status switch
            {
                OrderOtoStatus.NEW or OrderOtoStatus.Created => OrderStatus.New,
                OrderOtoStatus.Paid => OrderStatus.WaitingForProcessing,
                OrderOtoStatus.Processing or OrderOtoStatus.PickedUp or OrderOtoStatus.OutForDelivery => OrderStatus.InProgress,
                OrderOtoStatus.Completed or OrderOtoStatus.Delivered or OrderOtoStatus.RECHARGED_SUCCESSFULLY => OrderStatus.Completed,
                OrderOtoStatus.Canceled or OrderOtoStatus.Returned => OrderStatus.Canceled,
                _ => OrderStatus.Failed
            };
        }
    }
}
