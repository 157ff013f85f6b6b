/*
 * Reads promo code pools by code or Id, lists the active ones, and keeps each pool's usage
 * counter. Each counter change is a single UPDATE that does the arithmetic in the database rather
 * than on a value read earlier.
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
    public class PromoCodePoolRepository : BaseRepository<PromoCodePool>, IPromoCodePoolRepository
    {
        public PromoCodePoolRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<PromoCodePool> GetByCode(string code)
        {
            // Several pools may share a code; the highest Id is returned.
            return _dataStore.QueryFirstOrDefault<PromoCodePool>("SELECT * FROM `PromoCodePool` WHERE `Code` = @code ORDER BY `Id` DESC LIMIT 1", new { code });
        }

        public Task<PromoCodePool> GetById(int id)
        {
            return _dataStore.QueryFirstOrDefault<PromoCodePool>("SELECT * FROM `PromoCodePool` WHERE `Id` = @id", new { id });
        }

        public Task<IEnumerable<PromoCodePool>> GetActivePools()
        {
            return _dataStore.Query<PromoCodePool>("SELECT * FROM `PromoCodePool` WHERE `IsActive` = 1 ORDER BY `Id`");
        }

        public Task IncrementUsageCount(int id)
        {
            return _dataStore.Execute("UPDATE `PromoCodePool` SET `CurrentUsageCount` = `CurrentUsageCount` + 1 WHERE `Id` = @id", new { id });
        }

        public Task DecrementUsageCount(int id)
        {
            // GREATEST keeps the count at 0 or above: decrementing 0 leaves 0.
            return _dataStore.Execute("UPDATE `PromoCodePool` SET `CurrentUsageCount` = GREATEST(`CurrentUsageCount` - 1, 0) WHERE `Id` = @id", new { id });
        }

        public async Task<bool> CodeExists(string code)
        {
            // True when any pool row, active or not, has the code.
            return await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `PromoCodePool` WHERE `Code` = @code", new { code }) > 0;
        }
    }
}
