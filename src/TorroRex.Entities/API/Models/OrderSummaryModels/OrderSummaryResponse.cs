/*
 * Holds a price breakdown: receipt lines and totals, both starting as empty lists rather than
 * null, plus the amount to pay, a discount and deposit text.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.OrderSummaryModels
{
    public class OrderSummaryResponse
    {
        public List<ReceiptField> ReceiptFields { get; set; } = new List<ReceiptField>();
        public List<ReceiptField> Totals { get; set; } = new List<ReceiptField>();
        public decimal PriceToPay { get; set; }
        public decimal Discount { get; set; }
        public string DepositText { get; set; }
    }
}
