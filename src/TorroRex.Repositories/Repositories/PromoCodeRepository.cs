/*
 * Finds a promo code row by its code and reports whether a code is already in use.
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
    public class PromoCodeRepository : BaseRepository<PromoCode>, IPromoCodeRepository
    {
        public PromoCodeRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<PromoCode> GetByCode(string code)
        {
            // With no ORDER BY, if codes repeat, which row comes back is not fixed.
            return _dataStore.QueryFirstOrDefault<PromoCode>("SELECT * FROM `PromoCode` WHERE `Code` = @code LIMIT 1", new { code });
        }

        public async Task<bool> CodeExists(string code)
        {
            // Counts every row with the code, so true means at least one exists.
            return await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `PromoCode` WHERE `Code` = @code", new { code }) > 0;
        }
    }
}
