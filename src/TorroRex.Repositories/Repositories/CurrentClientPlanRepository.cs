/*
 * Reads the client plan record for a subscriber number, either the latest one overall or the
 * latest for a given offering. Writes go through the inherited BaseRepository operations.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class CurrentClientPlanRepository : BaseRepository<CurrentClientPlan>, ICurrentClientPlanRepository
    {
        public CurrentClientPlanRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<CurrentClientPlan> GetClientPlanByPhoneNumber(string msisdn)
        {
            // A number can have several rows, so ORDER BY Id DESC LIMIT 1 returns the one with the
            // highest Id.
            return _dataStore.QueryFirstOrDefault<CurrentClientPlan>("SELECT * FROM `CurrentClientPlan` WHERE `MSISDN` = @msisdn ORDER BY `Id` DESC LIMIT 1", new { msisdn });
        }

        public Task<CurrentClientPlan> GetCurrentClientPlan(string phoneNumber, string offeringId)
        {
            // Same newest-row rule as above, but limited to one offering id.
            return _dataStore.QueryFirstOrDefault<CurrentClientPlan>(
                "SELECT * FROM `CurrentClientPlan` WHERE `MSISDN` = @phoneNumber AND `OfferingId` = @offeringId ORDER BY `Id` DESC LIMIT 1",
                new { phoneNumber, offeringId });
        }
    }
}
