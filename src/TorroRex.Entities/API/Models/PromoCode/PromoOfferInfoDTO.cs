/*
 * Describes one offer a promo code yields: the code, plan id, offering and base offering ids, plan
 * type as a byte, original price and price, and display texts for title, description, validity and
 * benefits.
 */
namespace TorroRex.Entities.API.Models.PromoCode
{
    public class PromoOfferInfoDTO
    {
        public string PromoCode { get; set; }
        public int PlanId { get; set; }
        public string OfferingId { get; set; }
        public string BaseOfferingId { get; set; }
        public byte PlanType { get; set; }
        public decimal OriginalPrice { get; set; }
        public decimal Price { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Validity { get; set; }
        public string Benefits { get; set; }
    }
}
