/*
 * Price block: customer and distributor fees, plus send and receive values, each paired with its
 * currency code field.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class DingPrice
    {
        public decimal CustomerFee { get; set; }
        public decimal DistributorFee { get; set; }
        public decimal ReceiveValue { get; set; }
        public string ReceiveCurrencyIso { get; set; }
        public decimal SendValue { get; set; }
        public string SendCurrencyIso { get; set; }
    }
}
