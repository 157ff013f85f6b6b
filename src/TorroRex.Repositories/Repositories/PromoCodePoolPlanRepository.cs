/*
 * Records which plans a promo code pool applies to and at what discount. IsPlanAllowed and
 * GetDiscountForPlan consider active rows only, while GetByPoolId and GetByPoolAndPlan return rows
 * whatever their IsActive value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PromoCodePoolPlanRepository : BaseRepository<PromoCodePoolPlan>, IPromoCodePoolPlanRepository
    {
        public PromoCodePoolPlanRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<PromoCodePoolPlan>> GetByPoolId(int poolId)
        {
            return _dataStore.Query<PromoCodePoolPlan>("SELECT * FROM `PromoCodePoolPlan` WHERE `PoolId` = @poolId ORDER BY `Id`", new { poolId });
        }

        public Task<PromoCodePoolPlan> GetByPoolAndPlan(int poolId, string offeringId, PromoCodePlanType planType)
        {
            // The lowest Id wins among duplicates, whether or not the row is active.
            return _dataStore.QueryFirstOrDefault<PromoCodePoolPlan>("SELECT * FROM `PromoCodePoolPlan` WHERE `PoolId` = @poolId AND `OfferingId` = @offeringId AND `PlanType` = @planType ORDER BY `Id` LIMIT 1", new { poolId, offeringId, planType });
        }

        public Task<decimal?> GetDiscountForPlan(int poolId, string offeringId, PromoCodePlanType planType)
        {
            // Reads a single decimal? column. A plan with no active row, or with a discount of
            // zero or less, yields no row, so the caller gets null rather than 0.
            return _dataStore.QueryFirstOrDefault<decimal?>("SELECT `DiscountPercentage` FROM `PromoCodePoolPlan` WHERE `PoolId` = @poolId AND `OfferingId` = @offeringId AND `PlanType` = @planType AND `IsActive` = 1 AND `DiscountPercentage` > 0 ORDER BY `Id` LIMIT 1", new { poolId, offeringId, planType });
        }

        // A pool with no active plan rows of the type is allowed on every plan of that type.
        public async Task<bool> IsPlanAllowed(int poolId, string offeringId, PromoCodePlanType planType)
        {
            var offeringIds = await _dataStore.Query<string>("SELECT `OfferingId` FROM `PromoCodePoolPlan` WHERE `PoolId` = @poolId AND `PlanType` = @planType AND `IsActive` = 1", new { poolId, planType });
            // Example: active rows for A and B allow only A and B, while no active rows allow any
            // offering. Contains compares strings exactly and case-sensitively in C#, which may
            // differ from the database's collation.
            return !offeringIds.Any() || offeringIds.Contains(offeringId);
        }
    }
}
