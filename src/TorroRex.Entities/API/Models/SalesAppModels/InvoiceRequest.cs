/*
 * Carries an invoice's date, total, VAT and line items for creating it.
 */
using System;
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class InvoiceRequest
    {
        public DateTime InvoiceDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VATAmount { get; set; }
        public List<Item> Items { get; set; }
    }
}
