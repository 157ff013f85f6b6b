/*
 * Input for an invoice order: the invoice number and its price.
 */
namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class CreateInvoiceOrderModel
    {
        public string InvoiceNo { get; set; }
        public decimal Price { get; set; }
    }
}
