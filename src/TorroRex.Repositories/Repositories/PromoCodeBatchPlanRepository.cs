/*
 * Reads the plans attached to a promo code batch: all of them, or the one matching an offering and
 * plan type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PromoCodeBatchPlanRepository : BaseRepository<PromoCodeBatchPlan>, IPromoCodeBatchPlanRepository
    {
        public PromoCodeBatchPlanRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<PromoCodeBatchPlan>> GetByBatchId(int batchId)
        {
            // Rows come in ascending Id order.
            return _dataStore.Query<PromoCodeBatchPlan>("SELECT * FROM `PromoCodeBatchPlan` WHERE `BatchId` = @batchId ORDER BY `Id`", new { batchId });
        }

        public Task<PromoCodeBatchPlan> GetByBatchAndPlan(int batchId, string offeringId, PromoCodePlanType planType)
        {
            // The offering is compared with PlanOfferingId and the plan type must match too. The
            // lowest Id wins among duplicates, and IsActive is not checked.
            return _dataStore.QueryFirstOrDefault<PromoCodeBatchPlan>("SELECT * FROM `PromoCodeBatchPlan` WHERE `BatchId` = @batchId AND `PlanOfferingId` = @offeringId AND `PlanType` = @planType ORDER BY `Id` LIMIT 1", new { batchId, offeringId, planType });
        }
    }
}
