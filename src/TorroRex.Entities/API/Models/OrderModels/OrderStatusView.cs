/*
 * Pairs an order's id with its current order status.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OrderModels
{
    public class OrderStatusView
    {
        public string OrderId { get; set; }
        public OrderStatus OrderStatus { get; set; }
    }
}
