/*
 * Shapes a transaction history row into an invoice list entry and builds the link to its invoice
 * file.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class InvoiceHistoryResponse
    {
        public int Id { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime InvoiceDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VATAmount { get; set; }
        public decimal TotalAmountWithVat { get; set; }
        public string InvoiceUrl { get; set; }

        public InvoiceHistoryResponse(TransactionHistoryView transaction, string eInvoiceUrl, ServiceLanguage language)
        {
            Id = transaction.Id;
            InvoiceNumber = transaction.InvoiceNumber;
            InvoiceDate = transaction.InvoiceDate;
            TotalAmount = transaction.TotalAmount;
            VATAmount = transaction.VATAmount;
            TotalAmountWithVat = transaction.TotalAmountWithVat;
            // The link is the base URL, then the file name, then a lang value: ar for Ar and en
            // otherwise. For example, base + INV1.pdf gives base + INV1.pdf?lang=en. No separator
            // is inserted, and a null base or file name concatenates as empty.
            InvoiceUrl = eInvoiceUrl + transaction.FileName + "?lang=" + (language == ServiceLanguage.Ar ? "ar" : "en");
        }
    }
}
