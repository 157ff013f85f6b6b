/*
 * A shared promo code: one Code string with a maximum and a current usage count, a usage context,
 * a default discount, a valid package prefix, an optional payment type, creation and expiry dates
 * and a discount duration in months.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class PromoCodePool
    {
        public int Id { get; set; }
        public string PoolName { get; set; }
        public string Code { get; set; }
        public PromoCodeUsageContext UsageContext { get; set; }
        public int MaxUsageCount { get; set; }
        /// <summary>
        /// Stored beside MaxUsageCount; nothing in this type compares the two or raises the count.
        /// </summary>
        public int CurrentUsageCount { get; set; }
        public decimal DefaultDiscountPercentage { get; set; }
        public string ValidPackagePrefix { get; set; }
        public PaymentType? PaymentType { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public int DiscountValidityMonths { get; set; }
    }
}
