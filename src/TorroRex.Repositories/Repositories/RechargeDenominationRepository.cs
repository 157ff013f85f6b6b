/*
 * Gives RechargeDenomination rows the generic BaseRepository data access, with no queries of its
 * own.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class RechargeDenominationRepository : BaseRepository<RechargeDenomination>, IRechargeDenominationRepository
    {
        public RechargeDenominationRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}
