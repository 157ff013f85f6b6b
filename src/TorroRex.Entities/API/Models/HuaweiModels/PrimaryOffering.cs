/*
 * Describes a primary offering by id, name and status text, with an optional expiry date and
 * decimal monthly and one-time costs.
 */
using System;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PrimaryOffering
    {
        public string OfferingId { get; set; }
        public string OfferingName { get; set; }
        public string OfferingStatus { get; set; }
        /// <summary>
        /// Nullable, so an offering without an expiry keeps null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? ExpireDate { get; set; }
        public decimal MonthlyCost { get; set; }
        public decimal OneTimeCost { get; set; }
    }
}
