/*
 * Presents a promo code batch with usage context and payment type as strings, creation and expiry
 * dates, total code count, default discount, active flag, creator and per-plan discounts.
 */
using System;
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.PromoCode
{
    public class PromoCodeBatchDTO
    {
        public int Id { get; set; }
        public string BatchName { get; set; }
        public string Prefix { get; set; }
        public string UsageContext { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int TotalCodesCount { get; set; }
        public decimal DefaultDiscountPercentage { get; set; }
        public string PaymentType { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// Each PromoCodeBatchPlanDTO in this list points back to its batch through BatchId.
        /// </summary>
        public List<PromoCodeBatchPlanDTO> PlanDiscounts { get; set; }
    }
}
