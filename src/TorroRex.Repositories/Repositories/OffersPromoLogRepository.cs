using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class OffersPromoLogRepository : BaseRepository<OffersPromoLog>, IOffersPromoLogRepository
    {
        public OffersPromoLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<OffersPromoLog>> GetByMsisdn(string msisdn)
        {
            return _dataStore.Query<OffersPromoLog>("SELECT * FROM `OffersPromoLog` WHERE `ClientMsisdn` = @msisdn ORDER BY `Id`", new { msisdn });
        }

        public Task DeleteUnused(string msisdn, string offeringId)
        {
            return _dataStore.Execute("DELETE FROM `OffersPromoLog` WHERE `ClientMsisdn` = @msisdn AND `OfferingId` = @offeringId AND `IsUsed` = 0", new { msisdn, offeringId });
        }
    }
}
