/*
 * Reads plan replacement rows keyed by the old offering they replace.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    // Which plan a line on a retired offering moves to.
    public class PlanReplacementRepository : BaseRepository<PlanReplacement>, IPlanReplacementRepository
    {
        public PlanReplacementRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<PlanReplacement> GetByOldOfferingId(string oldOfferingId)
        {
            // When several rows share an old offering, ORDER BY Id DESC returns the one with the
            // highest Id, so a newer row with a larger Id replaces an older mapping.
            return _dataStore.QueryFirstOrDefault<PlanReplacement>("SELECT * FROM `PlanReplacement` WHERE `OldOfferingId` = @oldOfferingId ORDER BY `Id` DESC LIMIT 1", new { oldOfferingId });
        }
    }
}
