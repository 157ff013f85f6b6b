/*
 * Finds the CallScreen row configured for an offering id. It returns null when none exists.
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
    public class CallScreenRepository : BaseRepository<CallScreen>, ICallScreenRepository
    {
        public CallScreenRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<CallScreen> GetByOfferingId(string offeringId)
        {
            // LIMIT 1 has no ORDER BY, so with several rows for one offering, which one returns is
            // not fixed.
            return _dataStore.QueryFirstOrDefault<CallScreen>("SELECT * FROM `CallScreen` WHERE `OfferingId` = @offeringId LIMIT 1", new { offeringId });
        }
    }
}
