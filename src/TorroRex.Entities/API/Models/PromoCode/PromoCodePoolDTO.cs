/*
 * Presents a promo code pool with its code, usage counts, default discount, package prefix, usage
 * context and payment type as strings, dates, active flag, creator and plan restrictions.
 */
using System;
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.PromoCode
{
    public class PromoCodePoolDTO
    {
        public int Id { get; set; }
        public string PoolName { get; set; }
        public string Code { get; set; }
        public string UsageContext { get; set; }
        public int MaxUsageCount { get; set; }
        public int CurrentUsageCount { get; set; }
        /// <summary>
        /// A plain settable value, not derived here from MaxUsageCount and CurrentUsageCount.
        /// </summary>
        public int RemainingUsageCount { get; set; }
        public decimal DefaultDiscountPercentage { get; set; }
        public string ValidPackagePrefix { get; set; }
        public string PaymentType { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public List<PromoCodePoolPlanDTO> PlanRestrictions { get; set; }
    }
}
