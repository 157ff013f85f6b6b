using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ReferralCodeLogRepository : BaseRepository<ReferralCodeLog>, IReferralCodeLogRepository
    {
        public ReferralCodeLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<ReferralCodeLog> Get(int orderId, int status)
        {
            return _dataStore.QueryFirstOrDefault<ReferralCodeLog>("SELECT * FROM `ReferralCodeLog` WHERE `OrderId` = @orderId AND `Status` = @status ORDER BY `Id` DESC LIMIT 1", new { orderId, status });
        }
    }
}
