/*
 * Carries the same fields as TransactionHistory but has no TransactionId alias and no invoice
 * constructor, so its instances are filled property by property.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class TransactionHistoryView
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int PaymentId { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime InvoiceDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VATAmount { get; set; }
        public decimal TotalAmountWithVat { get; set; }
        public string FileName { get; set; }
    }
}
