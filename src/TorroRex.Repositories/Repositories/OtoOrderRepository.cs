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

        public Task<OtoOrder> GetOrder(int clientId, string msisdn)
        {
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT o.* FROM `OtoOrder` o JOIN `ClientMsisdn` m ON m.`PhoneNumber` = o.`MSISDN` WHERE m.`ClientId` = @clientId AND o.`MSISDN` = @msisdn ORDER BY o.`Id` DESC LIMIT 1", new { clientId, msisdn });
        }

        public Task<OtoOrder> GetByOtoOrderId(string otoOrderId)
        {
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `OtoOrderId` = @otoOrderId LIMIT 1", new { otoOrderId });
        }
    }
}
