/*
 * Defines a promo code pool to create around one shared code: name, usage context, maximum usage
 * count, default discount, discount validity in months, valid package prefix, optional payment
 * type, expiry and per-plan restrictions given as AddPoolPlanRequest items.
 */
using System;
using System.Collections.Generic;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PromoCode
{
    public class CreatePoolRequest
    {
        public string PoolName { get; set; }
        public string Code { get; set; }
        public PromoCodeUsageContext UsageContext { get; set; }
        public int MaxUsageCount { get; set; }
        public decimal DefaultDiscountPercentage { get; set; }
        public int DiscountValidityMonths { get; set; }
        public string ValidPackagePrefix { get; set; }
        public PaymentType? PaymentType { get; set; }
        public DateTime ExpiryMonths { get; set; }
        public List<AddPoolPlanRequest> PlanRestrictions { get; set; }
    }
}
