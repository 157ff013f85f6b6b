/*
 * Invoice order details: the external order id and MSISDN come from the OtoOrder, while the amount
 * comes from the caller, not from the order.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class InvoiceOrderDetails
    {
        public string OrderId { get; set; }
        public string MSISDN { get; set; }
        public decimal Amount { get; set; }

        public InvoiceOrderDetails(OtoOrder order, decimal amount)
        {
            OrderId = order.OtoOrderId;
            MSISDN = order.MSISDN;
            Amount = amount;
        }
    }
}
