/*
 * Stored record of a client's international top-up transaction, with transaction, external and
 * product ids, number, price, status, charge status and time.
 */
using System;
using TorroRex.Entities.API.Models.DToneModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class InternationalTransfer
    {
        public InternationalTransfer()
        {
        }

        /// <summary>
        /// Copies the transaction's ids, number, price and status and stamps AddedDate with the UTC
        /// time. ChargeStatus is not set, so it keeps its enum default, and a null transaction
        /// throws.
        /// </summary>
        public InternationalTransfer(TransactionResponseDto transaction, int clientId)
        {
            ClientId = clientId;
            TransactionId = transaction.TransactionId;
            ExternalId = transaction.ExternalId;
            ProductId = transaction.ProductId;
            MobileNumber = transaction.MobileNumber;
            Price = transaction.Price;
            Status = transaction.Status;
            AddedDate = DateTime.UtcNow;
        }

        public int Id { get; set; }
        public int ClientId { get; set; }
        public long TransactionId { get; set; }
        public string ExternalId { get; set; }
        public long ProductId { get; set; }
        public string MobileNumber { get; set; }
        public decimal Price { get; set; }
        public TransactionStatus Status { get; set; }
        public ChargeStatus ChargeStatus { get; set; }
        public DateTime AddedDate { get; set; }
    }
}
