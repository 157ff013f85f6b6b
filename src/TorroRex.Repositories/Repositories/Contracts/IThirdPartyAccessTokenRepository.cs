/*
 * Declares storage of third-party access tokens, one read and one upsert per token category.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IThirdPartyAccessTokenRepository : IBaseRepository<ThirdPartyAccessToken>
    {
        Task<ThirdPartyAccessToken> GetByCategory(TokenCategory category);
        /// <summary>
        /// Takes the raw token value and its category, so callers need no existing entity to store
        /// a token.
        /// </summary>
        Task AddOrUpdate(string value, TokenCategory category);
    }
}
