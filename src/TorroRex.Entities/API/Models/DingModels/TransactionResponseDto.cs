/*
 * Presents a stored international transfer as a response with its references, SKU, account, sent
 * and received values and status.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.DingModels
{
    public class TransactionResponseDto
    {
        public long TransactionId { get; set; }
        public string TransferRef { get; set; }
        public string DistributorRef { get; set; }
        public string SkuCode { get; set; }
        public string AccountNumber { get; set; }
        public decimal SendValue { get; set; }
        public decimal ReceiveValue { get; set; }
        public string ReceiveCurrencyIso { get; set; }
        public DingTransactionStatus Status { get; set; }

        public TransactionResponseDto()
        {
        }

        /// <summary>
        /// TransactionId comes from the stored record's Id; references, values and Status are
        /// copied as stored, so Status is whatever was last saved, and a null transfer throws.
        /// </summary>
        public TransactionResponseDto(DingInternationalTransfer transfer)
        {
            TransactionId = transfer.Id;
            TransferRef = transfer.TransferRef;
            DistributorRef = transfer.DistributorRef;
            SkuCode = transfer.SkuCode;
            AccountNumber = transfer.AccountNumber;
            SendValue = transfer.SendValue;
            ReceiveValue = transfer.ReceiveValue;
            ReceiveCurrencyIso = transfer.ReceiveCurrencyIso;
            Status = transfer.Status;
        }
    }
}
