/*
 * Gives MeasureUnit rows the base repository's data access over the injected data store and adds
 * no queries of its own.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class MeasureUnitRepository : BaseRepository<MeasureUnit>, IMeasureUnitRepository
    {
        public MeasureUnitRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}
