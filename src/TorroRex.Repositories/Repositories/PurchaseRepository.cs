/*
 * Lists the purchases belonging to one order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PurchaseRepository : BaseRepository<Purchase>, IPurchaseRepository
    {
        public PurchaseRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<Purchase>> GetAll(int orderId)
        {
            // With no ORDER BY, rows come in whatever order the database returns. An unknown order
            // gives an empty list.
            return _dataStore.Query<Purchase>("SELECT * FROM `Purchase` WHERE `OrderId` = @orderId", new { orderId });
        }
    }
}
