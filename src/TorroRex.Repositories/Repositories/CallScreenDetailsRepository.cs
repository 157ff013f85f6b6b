/*
 * Reads the call-screening entries stored per msisdn. It can return all blocked numbers for a
 * line, or the newest entry for one line and blocked-number pair.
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
    public class CallScreenDetailsRepository : BaseRepository<CallScreenDetails>, ICallScreenDetailsRepository
    {
        public CallScreenDetailsRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<CallScreenDetails>> GetByMsisdn(string msisdn)
        {
            return _dataStore.Query<CallScreenDetails>("SELECT * FROM `CallScreenDetails` WHERE `Msisdn` = @msisdn ORDER BY `Id`", new { msisdn });
        }

        public Task<CallScreenDetails> Get(string msisdn, string blockedNumber)
        {
            // If the same pair was stored more than once, the row with the highest Id wins. No
            // match yields null.
            return _dataStore.QueryFirstOrDefault<CallScreenDetails>("SELECT * FROM `CallScreenDetails` WHERE `Msisdn` = @msisdn AND `BlockedNumber` = @blockedNumber ORDER BY `Id` DESC LIMIT 1", new { msisdn, blockedNumber });
        }
    }
}
