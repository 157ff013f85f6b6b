/*
 * Wraps one page of invoice history with the current page, page size, page count and total count.
 */
namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class InvoiceHistoryDto
    {
        public int CurrentPage { get; set; }
        public int PerPage { get; set; }
        public int TotalPages { get; set; }
        public int Count { get; set; }
        public System.Collections.Generic.List<InvoiceHistoryResponse> AllInvoices { get; set; }
    }
}
