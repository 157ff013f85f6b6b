/*
 * Flattens one promo code with its batch for export; the dates and the plan discount percentage
 * are strings, while the default discount stays a decimal.
 */
namespace TorroRex.Entities.API.Models.PromoCode
{
    public class PromoCodeExportDTO
    {
        public string PromoCode { get; set; }
        public string BatchName { get; set; }
        public string Prefix { get; set; }
        public decimal DefaultDiscountPercentage { get; set; }
        public string PlanDiscountPercentage { get; set; }
        public string PaymentType { get; set; }
        public string CreationDate { get; set; }
        public string ExpiryDate { get; set; }
    }
}
