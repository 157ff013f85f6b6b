/*
 * Supplementary offering with a typed status enum and a non-nullable expiration date, alongside
 * the name and the two decimal costs.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class SupplementaryOfferingDTO
    {
        public string OfferingId { get; set; }
        public string OfferingName { get; set; }
        public TorroRex.Entities.Enums.OfferingStatus OfferingStatus { get; set; }
        public System.DateTime ExpirationDate { get; set; }
        public decimal MonthlyCost { get; set; }
        public decimal OneTimeCost { get; set; }
    }
}
