using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class OtoOrderRepository : BaseRepository<OtoOrder>, IOtoOrderRepository
    {
        public OtoOrderRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<OtoOrder> GetOrder(int id)
        {
            return Find(id);
        }

        public Task<OtoOrder> GetByOtoOrderId(string otoOrderId)
        {
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `OtoOrderId` = @otoOrderId LIMIT 1", new { otoOrderId });
        }

        public Task UpdateOrderPaymentStatus(string otoOrderId, DeliveryPaymentStatus paymentStatus)
        {
            return _dataStore.Execute("UPDATE `OtoOrder` SET `PaymentStatus` = @paymentStatus WHERE `OtoOrderId` = @otoOrderId", new { otoOrderId, paymentStatus });
        }
    }
}
