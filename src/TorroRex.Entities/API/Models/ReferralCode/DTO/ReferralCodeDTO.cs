/*
 * Returns the outcome of applying a referral or promo code: the discount and percentage, the kind
 * of code, the price to pay, and receipt lines and totals.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OrderSummaryModels;

namespace TorroRex.Entities.API.Models.ReferralCode.DTO
{
    public class ReferralCodeDTO
    {
        public decimal discount { get; set; }
        public int percentage { get; set; }
        public bool isPromoCode { get; set; }
        public string DepositText { get; set; }
        public decimal PriceToPay { get; set; }
        public List<ReceiptField> ReceiptFields { get; set; }
        public List<ReceiptField> Totals { get; set; }
    }
}
