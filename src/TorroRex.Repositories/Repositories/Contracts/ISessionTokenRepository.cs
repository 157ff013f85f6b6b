/*
 * Declares deletion of session tokens for a user by token type, for a client, and for a client's
 * games.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISessionTokenRepository : IBaseRepository<SessionToken>
    {
        Task DeleteUserTokens(int userId, SessionTokenType type);
        Task DeleteClientTokens(int clientId);
        /// <summary>
        /// The game configuration id defaults to null, so callers may leave it out.
        /// </summary>
        Task DeleteGameTokens(int clientId, int? gameConfigurationId = null);
    }
}
