/*
 * Transfer request carrying a SKU, send value, account number and distributor reference. The
 * ValidateOnly flag marks a request for validation only.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class SendTransferRequest
    {
        public string SkuCode { get; set; }
        public decimal SendValue { get; set; }
        public string AccountNumber { get; set; }
        public string DistributorRef { get; set; }
        public bool ValidateOnly { get; set; }
    }
}
