/*
 * Keeps one current access token per TokenCategory. It reads the newest row for a category, and
 * either inserts a first token or overwrites that row in place.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Entities.Database;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    // One access token per outside system, replaced when the system issues a new one.
    public class ThirdPartyAccessTokenRepository : BaseRepository<ThirdPartyAccessToken>, IThirdPartyAccessTokenRepository
    {
        public ThirdPartyAccessTokenRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<ThirdPartyAccessToken> GetByCategory(TokenCategory category)
        {
            // Sorting by Id descending returns the newest row if a category has several.
            return _dataStore.QueryFirstOrDefault<ThirdPartyAccessToken>("SELECT * FROM `ThirdPartyAccessToken` WHERE `Category` = @category ORDER BY `Id` DESC LIMIT 1", new { category });
        }

        public async Task AddOrUpdate(string value, TokenCategory category)
        {
            var token = await GetByCategory(category);
            // No token is stored for this category yet, so a new row is inserted and the method
            // returns without updating.
            if (token == null)
            {
                await Add(new ThirdPartyAccessToken { Category = category, Value = value, ModifiedDate = DateTime.UtcNow });
                return;
            }
            // Otherwise the existing row keeps its Id and gets the new value and a UTC timestamp.
            token.Value = value;
            token.ModifiedDate = DateTime.UtcNow;
            await Update(token);
        }
    }
}
