/*
 * Looks up a plan's primary or secondary tag assignment, in a repository otherwise typed to
 * PlanTag.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;

namespace TorroRex.Repositories.Repositories.Plans
{
    public class PlanTagRepository : BaseRepository<PlanTag>, IPlanTagRepository
    {
        public PlanTagRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<AssignedPrimaryPlanTag> GetAssignedPrimaryPlanTag(int planId)
        {
            // If a plan has several primary assignments, ORDER BY Id LIMIT 1 returns only the
            // lowest-Id one.
            return _dataStore.QueryFirstOrDefault<AssignedPrimaryPlanTag>("SELECT * FROM `AssignedPrimaryPlanTag` WHERE `PlanId` = @planId ORDER BY `Id` LIMIT 1", new { planId });
        }

        public Task<AssignedSecondaryPlanTag> GetAssignedSecondaryPlanTag(int planId)
        {
            // Same rule as the primary lookup, applied to the secondary assignment table.
            return _dataStore.QueryFirstOrDefault<AssignedSecondaryPlanTag>("SELECT * FROM `AssignedSecondaryPlanTag` WHERE `PlanId` = @planId ORDER BY `Id` LIMIT 1", new { planId });
        }
    }
}
