/*
 * Ticket order body: quantity, booking source and the customer block.
 */
namespace TorroRex.Entities.API.Models.WBK
{
    public class TicketsRequest
    {
        public int tickets_quantity { get; set; }
        public string booking_source { get; set; }
        public Customer customer { get; set; }
    }
}
