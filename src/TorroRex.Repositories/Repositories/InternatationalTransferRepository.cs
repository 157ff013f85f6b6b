/*
 * Fetches an international transfer by the transaction it belongs to, on top of the data access
 * the base repository provides.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class InternatationalTransferRepository : BaseRepository<InternationalTransfer>, IInternatationalTransferRepository
    {
        public InternatationalTransferRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<InternationalTransfer> GetByTransactionId(long transactionId)
        {
            // When one transaction has several transfer rows, the one with the highest Id is
            // returned.
            return _dataStore.QueryFirstOrDefault<InternationalTransfer>("SELECT * FROM `InternationalTransfer` WHERE `TransactionId` = @transactionId ORDER BY `Id` DESC LIMIT 1", new { transactionId });
        }
    }
}
