/*
 * A batch of promo codes with a name, a code prefix, a usage context, creation and expiry dates, a
 * total code count, a default discount percentage, an IsActive flag, its creator and how many
 * months the discount lasts.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class PromoCodeBatch
    {
        public int Id { get; set; }
        public string BatchName { get; set; }
        public string Prefix { get; set; }
        public PromoCodeUsageContext UsageContext { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int TotalCodesCount { get; set; }
        public decimal DefaultDiscountPercentage { get; set; }
        /// <summary>
        /// Nullable, so a batch may have no payment type.
        /// </summary>
        public PaymentType? PaymentType { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public int DiscountValidityMonths { get; set; }
    }
}
