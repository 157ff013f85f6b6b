/*
 * Per-plan settings of a pool, with the same fields as PromoCodeBatchPlan but keyed by PoolId and
 * OfferingId instead of BatchId and PlanOfferingId.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class PromoCodePoolPlan
    {
        public int Id { get; set; }
        public int PoolId { get; set; }
        public string OfferingId { get; set; }
        public string DiscountedOfferId { get; set; }
        public string ToBeDeletedSecondaryOfferId { get; set; }
        public PromoCodePlanType PlanType { get; set; }
        public decimal DiscountPercentage { get; set; }
        public bool IsActive { get; set; }
    }
}
