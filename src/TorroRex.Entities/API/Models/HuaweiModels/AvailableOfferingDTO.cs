/*
 * Copies a PrimaryOffering into an offering entry: its Id, name, status, expiry, and monthly and
 * one-time costs.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AvailableOfferingDTO
    {
        public string OfferingId { get; set; }
        public string OfferingName { get; set; }
        public OfferingStatus OfferingStatus { get; set; }
        public DateTime ExpirationDate { get; set; }
        public decimal MonthlyCost { get; set; }
        public decimal OneTimeCost { get; set; }

        public AvailableOfferingDTO()
        {
        }

        public AvailableOfferingDTO(PrimaryOffering offering)
        {
            OfferingId = offering.OfferingId;
            OfferingName = offering.OfferingName;
            // Only the status "R" maps to Retention. Every other value, null included, maps to
            // Promotion.
            OfferingStatus = offering.OfferingStatus == "R" ? OfferingStatus.Retention : OfferingStatus.Promotion;
            // An offering with no expiry gets DateTime.MaxValue, so it compares later than any
            // real date.
            ExpirationDate = offering.ExpireDate ?? DateTime.MaxValue;
            MonthlyCost = offering.MonthlyCost;
            OneTimeCost = offering.OneTimeCost;
        }
    }
}
