/*
 * Declares data access for the plans linked to a promo code pool, on top of the shared
 * IBaseRepository operations. Lookups combine a pool id, an offering id and a plan type to pick
 * one plan.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromoCodePoolPlanRepository : IBaseRepository<PromoCodePoolPlan>
    {
        Task<IEnumerable<PromoCodePoolPlan>> GetByPoolId(int poolId);
        Task<PromoCodePoolPlan> GetByPoolAndPlan(int poolId, string offeringId, PromoCodePlanType planType);
        /// <summary>
        /// The nullable decimal lets an implementation return no discount at all, which a caller
        /// can tell apart from a zero discount.
        /// </summary>
        Task<decimal?> GetDiscountForPlan(int poolId, string offeringId, PromoCodePlanType planType);
        Task<bool> IsPlanAllowed(int poolId, string offeringId, PromoCodePlanType planType);
    }
}
