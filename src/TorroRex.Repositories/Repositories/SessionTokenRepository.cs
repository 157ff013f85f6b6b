/*
 * Deletes session tokens in three scopes: a user's tokens of one type, a client's non-game tokens,
 * and a client's game tokens, optionally for one game configuration.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class SessionTokenRepository : BaseRepository<SessionToken>, ISessionTokenRepository
    {
        public SessionTokenRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task DeleteUserTokens(int userId, SessionTokenType type)
        {
            // Only the given token type is removed, so the user's other token types survive.
            return _dataStore.Execute("DELETE FROM `SessionToken` WHERE `UserId` = @userId AND `TokenType` = @type", new { userId, type });
        }

        public Task DeleteClientTokens(int clientId)
        {
            // GameSession tokens are excluded, so this leaves the client's game sessions in place;
            // DeleteGameTokens removes those.
            return _dataStore.Execute("DELETE FROM `SessionToken` WHERE `ClientId` = @clientId AND `TokenType` <> @game", new { clientId, game = SessionTokenType.GameSession });
        }

        public Task DeleteGameTokens(int clientId, int? gameConfigurationId = null)
        {
            // A null gameConfigurationId makes the last condition true, so every game token of the
            // client is deleted; a value limits deletion to that configuration.
            return _dataStore.Execute("DELETE FROM `SessionToken` WHERE `ClientId` = @clientId AND `TokenType` = @game AND (@gameConfigurationId IS NULL OR `GameConfigurationId` = @gameConfigurationId)",
                new { clientId, game = SessionTokenType.GameSession, gameConfigurationId });
        }
    }
}
