/*
 * Reads and removes the delivery details of an order, keyed by order id, on top of the generic
 * BaseRepository operations.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class DeliveryOrderDetailsRepository : BaseRepository<DeliveryOrderDetails>, IDeliveryOrderDetailsRepository
    {
        public DeliveryOrderDetailsRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<DeliveryOrderDetails> GetByOrderId(int orderId)
        {
            // An order can have more than one row, and ORDER BY Id DESC LIMIT 1 returns the one
            // with the highest Id.
            return _dataStore.QueryFirstOrDefault<DeliveryOrderDetails>("SELECT * FROM `DeliveryOrderDetails` WHERE `OrderId` = @orderId ORDER BY `Id` DESC LIMIT 1", new { orderId });
        }

        public Task DeleteByOrderId(int orderId)
        {
            // Removes every row with this order id, not only the newest one that GetByOrderId
            // returns.
            return _dataStore.Execute("DELETE FROM `DeliveryOrderDetails` WHERE `OrderId` = @orderId", new { orderId });
        }
    }
}
