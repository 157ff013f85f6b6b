/*
 * Gives one plan discount within a batch, tied to it by BatchId, with plan type held as a string.
 */
namespace TorroRex.Entities.API.Models.PromoCode
{
    public class PromoCodeBatchPlanDTO
    {
        public int Id { get; set; }
        public int BatchId { get; set; }
        public string OfferingId { get; set; }
        public string PlanType { get; set; }
        public decimal DiscountPercentage { get; set; }
        public bool IsActive { get; set; }
    }
}
