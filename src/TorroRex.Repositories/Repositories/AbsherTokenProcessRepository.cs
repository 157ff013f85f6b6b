/*
 * Reads AbsherTokenProcess rows through the shared data store, adding one lookup by transaction id
 * to the base repository.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    // The Absher verifications asked for, by their transaction.
    public class AbsherTokenProcessRepository : BaseRepository<AbsherTokenProcess>, IAbsherTokenProcessRepository
    {
        public AbsherTokenProcessRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<AbsherTokenProcess> GetTokenInfoByTransactionId(string transactionId)
        {
            // Rows can repeat a transaction id, so the query sorts by Id descending and takes one
            // row: the highest-Id match, or null when none exists.
            return _dataStore.QueryFirstOrDefault<AbsherTokenProcess>("SELECT * FROM `AbsherTokenProcess` WHERE `TransactionId` = @transactionId ORDER BY `Id` DESC LIMIT 1", new { transactionId });
        }
    }
}
