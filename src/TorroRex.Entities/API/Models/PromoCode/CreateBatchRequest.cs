/*
 * Defines a promo code batch to create: name, prefix, usage context, start date, an expiry value,
 * default discount percentage, discount validity in months, optional payment type and a list of
 * per-plan discounts.
 */
using System;
using System.Collections.Generic;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PromoCode
{
    public class CreateBatchRequest
    {
        public string BatchName { get; set; }
        public string Prefix { get; set; }
        public PromoCodeUsageContext UsageContext { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime ExpiryMonths { get; set; }
        public decimal DefaultDiscountPercentage { get; set; }
        public int DiscountValidityMonths { get; set; }
        public PaymentType? PaymentType { get; set; }
        public List<AddPlanDiscountRequest> PlanDiscounts { get; set; }
    }
}
