/*
 * Reports the result of applying a promo code: original price, discount, percentage, whether a
 * promo code applied, deposit text, price to pay, and lists of receipt fields and totals.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OrderSummaryModels;

namespace TorroRex.Entities.API.Models.PromoCode
{
    public class ApplyPromoCodeResultDTO
    {
        public decimal originalPrice { get; set; }
        public decimal discount { get; set; }
        public decimal percentage { get; set; }
        public bool isPromoCode { get; set; }
        public string DepositText { get; set; }
        public decimal PriceToPay { get; set; }
        public List<ReceiptField> ReceiptFields { get; set; }
        public List<ReceiptField> Totals { get; set; }
    }
}
