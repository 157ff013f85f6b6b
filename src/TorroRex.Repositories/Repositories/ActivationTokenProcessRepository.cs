/*
 * Reads activation token processes through the shared data store, either by order or by personal
 * id and transaction id together.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    // The activation token processes started for orders.
    public class ActivationTokenProcessRepository : BaseRepository<ActivationTokenProcess>, IActivationTokenProcessRepository
    {
        public ActivationTokenProcessRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<ActivationTokenProcess> GetActivationInfoByOrderId(int orderId)
        {
            // An order can have several processes; the one with the highest Id is returned, or
            // null if the order has none.
            return _dataStore.QueryFirstOrDefault<ActivationTokenProcess>("SELECT * FROM `ActivationTokenProcess` WHERE `OrderId` = @orderId ORDER BY `Id` DESC LIMIT 1", new { orderId });
        }

        public Task<ActivationTokenProcess> GetActivationTokenInfo(string personalId, string transactionId)
        {
            // Both ids must match on the same row; the personal id alone or the transaction id
            // alone is not enough. Ties go to the highest Id.
            return _dataStore.QueryFirstOrDefault<ActivationTokenProcess>("SELECT * FROM `ActivationTokenProcess` WHERE `PersonalId` = @personalId AND `TransactionId` = @transactionId ORDER BY `Id` DESC LIMIT 1", new { personalId, transactionId });
        }
    }
}
