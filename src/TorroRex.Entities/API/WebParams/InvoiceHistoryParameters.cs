/*
 * Invoice history query adding an optional client, a date range, an Arabic search text and a total
 * with VAT to the shared fields.
 */
using System;
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class InvoiceHistoryParameters : WebParameters
    {
        public int? ClientId { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string SearchAr { get; set; }
        public decimal? TotalAmountWithVat { get; set; }
    }
}
