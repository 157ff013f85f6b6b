/*
 * Carries the input for creating a promotion: a code, the numbers and offerings it targets, the
 * discounted offer and percentage, an optional validity, and a start-to-end date range.
 */
using System;
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.PromoOffersModels
{
    public class InsertPromotionRequest
    {
        public string Code { get; set; }
        public List<string> Msisdns { get; set; }
        public List<string> OfferingIds { get; set; }
        public string DiscountedOfferId { get; set; }
        public decimal DiscountPercentage { get; set; }
        public int? Validity { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
