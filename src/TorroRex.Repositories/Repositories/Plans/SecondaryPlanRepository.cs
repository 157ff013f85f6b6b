using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;

namespace TorroRex.Repositories.Repositories.Plans
{
    public class SecondaryPlanRepository : BaseRepository<SecondaryPlan>, ISecondaryPlanRepository
    {
        public SecondaryPlanRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<SecondaryPlan> Get(string offeringId)
        {
            return _dataStore.QueryFirstOrDefault<SecondaryPlan>("SELECT * FROM `SecondaryPlan` WHERE `OfferingId` = @offeringId LIMIT 1", new { offeringId });
        }

        public Task<SecondaryPlan> GetById(int id)
        {
            return Find(id);
        }
    }
}
