/*
 * Transfer record holding its ids, SKU, account number, processing state and the DingPrice
 * charged.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class TransferRecord
    {
        public TransferId TransferId { get; set; }
        public string SkuCode { get; set; }
        public string AccountNumber { get; set; }
        public string ProcessingState { get; set; }
        public DingPrice Price { get; set; }
    }
}
