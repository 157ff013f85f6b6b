/*
 * Reads promo code batches by Id, or all active batches in Id order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PromoCodeBatchRepository : BaseRepository<PromoCodeBatch>, IPromoCodeBatchRepository
    {
        public PromoCodeBatchRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<PromoCodeBatch> GetById(int id)
        {
            // Reads by Id with its own query rather than through the base Find.
            return _dataStore.QueryFirstOrDefault<PromoCodeBatch>("SELECT * FROM `PromoCodeBatch` WHERE `Id` = @id", new { id });
        }

        public Task<IEnumerable<PromoCodeBatch>> GetActiveBatches()
        {
            // Only IsActive decides; no date window is checked in this query.
            return _dataStore.Query<PromoCodeBatch>("SELECT * FROM `PromoCodeBatch` WHERE `IsActive` = 1 ORDER BY `Id`");
        }
    }
}
