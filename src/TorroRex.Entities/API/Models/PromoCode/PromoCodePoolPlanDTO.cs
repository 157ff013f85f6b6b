/*
 * Presents one plan restriction of a pool, linked by PoolId, with the same fields as
 * AddPoolPlanRequest plus an id and active flag, and plan type as a string.
 */
namespace TorroRex.Entities.API.Models.PromoCode
{
    public class PromoCodePoolPlanDTO
    {
        public int Id { get; set; }
        public int PoolId { get; set; }
        public string OfferingId { get; set; }
        public string DiscountedOfferId { get; set; }
        public string ToBeDeletedSecondaryOfferId { get; set; }
        public string PlanType { get; set; }
        public decimal DiscountPercentage { get; set; }
        public bool IsActive { get; set; }
    }
}
