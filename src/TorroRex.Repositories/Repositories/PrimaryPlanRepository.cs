using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PrimaryPlanRepository : BaseRepository<PrimaryPlan>, IPrimaryPlanRepository
    {
        public PrimaryPlanRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<PrimaryPlan> Get(string offeringId)
        {
            return _dataStore.QueryFirstOrDefault<PrimaryPlan>("SELECT * FROM `PrimaryPlan` WHERE `OfferingId` = @offeringId LIMIT 1", new { offeringId });
        }
    }
}
