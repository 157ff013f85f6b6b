/*
 * Pairs an order id string with a new OrderOtoStatus value.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OrderModels
{
    public class UpdateOrderModel
    {
        public string OrderId { get; set; }
        public OrderOtoStatus Status { get; set; }
    }
}
