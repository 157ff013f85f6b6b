/*
 * Describes one promotional offer for a plan and offering id: its code, name, list price,
 * discounted price, discount percentage and end date.
 */
using System;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PromoOfferDTO
    {
        public int PlanId { get; set; }
        public string OfferingId { get; set; }
        public string PromoCode { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal DiscountedPrice { get; set; }
        public decimal DiscountPercentage { get; set; }
        /// <summary>
        /// Nullable, unlike EndDate, which stays DateTime.MinValue when it is never set.
        /// </summary>
        public int? Validity { get; set; }
        public DateTime EndDate { get; set; }
    }
}
