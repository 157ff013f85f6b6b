/*
 * One retrieved order: its id and an external id, with status, service number and order type all
 * kept as strings.
 */
namespace TorroRex.Entities.Database.Models.OrderServices
{
    public class RetrievedOrders
    {
        public string OrderId { get; set; }
        public string ExternalOrderId { get; set; }
        public string OrderStatus { get; set; }
        public string ServiceNumber { get; set; }
        public string OrderType { get; set; }
    }
}
