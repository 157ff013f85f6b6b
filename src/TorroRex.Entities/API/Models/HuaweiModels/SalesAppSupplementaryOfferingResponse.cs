/*
 * Supplementary offering as returned to a sales app: id, English name, status text, optional
 * expiry, and monthly and one-time costs.
 */
using System;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class SalesAppSupplementaryOfferingResponse
    {
        public string Id { get; set; }
        public string NameEn { get; set; }
        public string OfferingStatus { get; set; }
        public DateTime? ExpireDate { get; set; }
        public decimal MonthlyCost { get; set; }
        public decimal OneTimeCost { get; set; }
    }
}
