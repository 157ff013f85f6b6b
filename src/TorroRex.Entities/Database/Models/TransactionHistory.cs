/*
 * Records one invoice issued for a client's payment. The invoice constructor takes the client and
 * payment ids from its arguments. It copies the number, date, file name and the three amounts from
 * the invoice response without checking that the amounts add up. TransactionId is a read-only
 * alias of Id, so it stays zero until Id is assigned.
 */
using System;
using TorroRex.Entities.API.Models.SalesAppModels;

namespace TorroRex.Entities.Database.Models
{
    public class TransactionHistory
    {
        public int Id { get; set; }
        public int TransactionId => Id;
        public int ClientId { get; set; }
        public int PaymentId { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime InvoiceDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VATAmount { get; set; }
        public decimal TotalAmountWithVat { get; set; }
        public string FileName { get; set; }

        public TransactionHistory()
        {
        }

        public TransactionHistory(int clientId, InvoiceResponse invoice, int paymentId)
        {
            ClientId = clientId;
            PaymentId = paymentId;
            InvoiceNumber = invoice.InvoiceNumber;
            InvoiceDate = invoice.InvoiceDate;
            TotalAmount = invoice.TotalAmount;
            VATAmount = invoice.VATAmount;
            TotalAmountWithVat = invoice.TotalAmountWithVat;
            FileName = invoice.FileName;
        }
    }
}
