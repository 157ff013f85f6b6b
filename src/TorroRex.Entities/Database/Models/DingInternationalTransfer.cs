/*
 * Stored record of a client's international transfer, combining the request fields (SKU, account,
 * send value, distributor reference) with the result fields (receive value and currency, transfer
 * reference, status).
 */
using System;
using TorroRex.Entities.API.Models.DingModels;

namespace TorroRex.Entities.Database.Models
{
    public class DingInternationalTransfer
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public string SkuCode { get; set; }
        public string AccountNumber { get; set; }
        public decimal SendValue { get; set; }
        public decimal ReceiveValue { get; set; }
        public string ReceiveCurrencyIso { get; set; }
        public string DistributorRef { get; set; }
        public string TransferRef { get; set; }
        public DingTransactionStatus Status { get; set; }
        public bool Refunded { get; set; }
        /// <summary>
        /// No constructor sets this, so it stays DateTime.MinValue unless it is assigned.
        /// </summary>
        public DateTime CreationDate { get; set; }
    }
}
