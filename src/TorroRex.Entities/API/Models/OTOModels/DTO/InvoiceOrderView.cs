/*
 * View of an invoice order: InvoiceNo is read from the order's Note field, and the price is
 * supplied by the caller rather than read from the order.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class InvoiceOrderView
    {
        public string OrderId { get; set; }
        public string PhoneNumber { get; set; }
        public string InvoiceNo { get; set; }
        public decimal Price { get; set; }

        public InvoiceOrderView(OtoOrder order, decimal price)
        {
            OrderId = order.OtoOrderId;
            PhoneNumber = order.MSISDN;
            InvoiceNo = order.Note;
            Price = price;
        }
    }
}
