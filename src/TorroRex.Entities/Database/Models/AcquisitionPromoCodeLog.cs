/*
 * Records one use of a promo code by a client and number: the offer, price, discount amount,
 * status, validity, order, and how many months the discount lasts.
 */
using TorroRex.Entities.Enums;
using System;

namespace TorroRex.Entities.Database.Models
{
    public class AcquisitionPromoCodeLog
    {
        public int Id { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public string PromoCode { get; set; }
        public string OfferId { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Price and DiscountAmount are decimal amounts, kept apart from the code's integer
        /// percentage.
        /// </summary>
        public decimal DiscountAmount { get; set; }
        public AcquisitionPromoCodeStatus Status { get; set; }
        public DateTime Validity { get; set; }
        public int OrderId { get; set; }
        public int DiscountValidityMonths { get; set; }
    }
}
