/*
 * Returns a created invoice's number, date, total, VAT, total with VAT and stored file name.
 */
namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class InvoiceResponse
    {
        public string InvoiceNumber { get; set; }
        public System.DateTime InvoiceDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VATAmount { get; set; }
        public decimal TotalAmountWithVat { get; set; }
        public string FileName { get; set; }
    }
}
