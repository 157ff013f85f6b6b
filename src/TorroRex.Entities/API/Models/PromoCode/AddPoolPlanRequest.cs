/*
 * Describes one plan restriction for a promo code pool: offering id, discounted and to-be-deleted
 * secondary offer ids, plan type and discount percentage.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PromoCode
{
    public class AddPoolPlanRequest
    {
        public int PoolId { get; set; }
        public string OfferingId { get; set; }
        public string DiscountedOfferId { get; set; }
        public string ToBeDeletedSecondaryOfferId { get; set; }
        public PromoCodePlanType PlanType { get; set; }
        public decimal DiscountPercentage { get; set; }
    }
}
