/*
 * The result of a submitted order, holding only the order id string.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class SubmitOrderResponse
    {
        public string OrderId { get; set; }
    }
}
