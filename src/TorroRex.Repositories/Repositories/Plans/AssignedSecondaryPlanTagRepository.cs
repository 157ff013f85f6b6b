/*
 * Gives AssignedSecondaryPlanTag rows the generic BaseRepository data access over the shared
 * IDataStore and adds no queries of its own.
 */
using TorroRex.Entities.Database;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;

namespace TorroRex.Repositories.Repositories.Plans
{
    public class AssignedSecondaryPlanTagRepository : BaseRepository<AssignedSecondaryPlanTag>, IAssignedSecondaryPlanTagRepository
    {
        public AssignedSecondaryPlanTagRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}
