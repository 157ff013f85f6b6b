/*
 * A promo code with its creation and expiry dates, an integer discount percentage and the payment
 * type it applies to.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class AcquisitionPromoCode
    {
        public int Id { get; set; }
        public string PromoCode { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int DiscountPercentage { get; set; }
        public PaymentType PaymentType { get; set; }
    }
}
