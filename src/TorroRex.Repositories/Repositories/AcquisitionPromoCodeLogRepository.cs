using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class AcquisitionPromoCodeLogRepository : BaseRepository<AcquisitionPromoCodeLog>, IAcquisitionPromoCodeLogRepository
    {
        public AcquisitionPromoCodeLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<AcquisitionPromoCodeLog> Get(int orderId, int status)
        {
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `OrderId` = @orderId AND `Status` = @status ORDER BY `Id` DESC LIMIT 1", new { orderId, status });
        }
    }
}
