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
    }
}
