/*
 * Declares synchronous checks and parsers that work on a token string, and awaited members that
 * log out or generate SessionToken records for users, secondary lines, admins, API keys, guests
 * and game sessions.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ISessionTokenService
    {
        int ParseUserId(string tokenString);
        bool IsValidFormat(string tokenString);
        bool IsGuestToken(string tokenString);
        SessionTokenType ParseUserType(string tokenString);
        /// <summary>
        /// uow is optional and defaults to null here and in LogoutClient.
        /// </summary>
        Task LogoutUser(int userId, SessionTokenType type, IUnitOfWork uow = null);
        Task LogoutClient(int clientId, IUnitOfWork uow = null);
        Task<SessionToken> GenerateToken(int userId, string notificationToken, SessionTokenType sessionTokenType);
        /// <summary>
        /// Needs both the secondary line's client id and phone number and the primary client's id
        /// and MSISDN.
        /// </summary>
        Task<SessionToken> GenerateSecondaryLineToken(int clientId, string phoneNumber, SessionTokenType sessionTokenType, int primaryClientId, string primaryMSISDN);
        Task<SessionToken> GenerateAdminToken(int userId);
        Task<SessionToken> GenerateApiKeyToken(int userId);
        Task<SessionToken> GenerateGuestTokenMobile();
        Task<SessionToken> GenerateGuestTokenWeb();
        Task<SessionToken> GenerateGameSessionToken(int configId, int clientId);
        Task DeleteGameTokens(int clientId);
        /// <summary>
        /// Deletes by client and game config id, while DeleteGameTokens takes only the client id.
        /// </summary>
        Task DeleteGameToken(int clientId, int gameConfigId);
    }
}
