/*
 * Ties a batch to a plan offering id with its own discount percentage, a DiscountedOfferId, a
 * ToBeDeletedSecondaryOfferId, a plan type and an IsActive flag.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class PromoCodeBatchPlan
    {
        public int Id { get; set; }
        public int BatchId { get; set; }
        public string PlanOfferingId { get; set; }
        public string DiscountedOfferId { get; set; }
        public string ToBeDeletedSecondaryOfferId { get; set; }
        public PromoCodePlanType PlanType { get; set; }
        public decimal DiscountPercentage { get; set; }
        public bool IsActive { get; set; }
    }
}
