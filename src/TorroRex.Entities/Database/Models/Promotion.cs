using System;

namespace TorroRex.Entities.Database.Models
{
    // A discount on a supplementary offering: behind a promo code, or offered to one number (no code).
    public class Promotion
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Msisdn { get; set; }
        public string OfferingId { get; set; }
        public int SecondaryPlanId { get; set; }
        public string DiscountedOfferId { get; set; }
        public decimal DiscountPercentage { get; set; }
        public int? Validity { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime AddedDate { get; set; }
    }
}
