/*
 * Creates, stores, parses and deletes session tokens for clients, admins, API keys, guests and
 * game sessions. Each token string is a random Base32 prefix followed by dot-separated Base32
 * fields for type, expiry and kind-specific data. The number of dots therefore tells the kinds
 * apart, and parsers read fields by fixed position. Client, secondary-line and game tokens are
 * inserted inside a ReadCommitted unit of work; for client and game tokens, the deletion of older
 * tokens runs in that same unit, so deletion and insertion commit or roll back together. Admin and
 * API-key tokens go straight to the repository, and guest tokens are returned without being
 * stored.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using Wiry.Base32;

namespace TorroRex.Services.Services
{ 
    public class SessionTokenService : BaseService, ISessionTokenService
    {
        private readonly ISessionTokenRepository _sessionTokenRepository;
        private readonly IClientRepository _clientRepository;
        
        public SessionTokenService(IServiceProvider services) 
            :base(services)
        {

            _sessionTokenRepository = services.GetSessionTokenRepository();
             _clientRepository = services.GetClientRepository();
            
        }

        /// <summary>
        /// Standard Base32 output uses only letters, digits and '=' padding, so every dot is a
        /// separator. Three dots means a guest token, four means a standard or game-session token,
        /// and six means a secondary-line token. A null string throws.
        /// </summary>
        public bool IsValidFormat(string tokenString)
        {
            int count = tokenString.Count(v => v == '.');
            return count == 4 || count == 3 || count == 6
                ;
        }

        public bool IsGuestToken(string tokenString)
        {
            int count = tokenString.Count(v => v == '.');
            return count == 3;
        }

        /// <summary>
        /// When uow is null, the three logout helpers use the service's own repository; otherwise
        /// they join the caller's transaction through GetSessionTokenRepository.
        /// </summary>
        public async Task LogoutUser(int userId, SessionTokenType type, IUnitOfWork uow = null)
        {
            await GetSessionTokenRepository(uow).DeleteUserTokens(userId, type);
        }

        public async Task LogoutClient(int clientId, IUnitOfWork uow = null)
        {
            await GetSessionTokenRepository(uow).DeleteClientTokens(clientId);
        }

        public async Task DropGameSessions(int clientId, IUnitOfWork uow = null)
        {
            await GetSessionTokenRepository(uow).DeleteGameTokens(clientId);
        }

        /// <summary>
        /// Unlike GenerateToken, this does not log out the client's existing sessions. The token
        /// also carries the primary line's client id and number.
        /// </summary>
        public async Task<SessionToken> GenerateSecondaryLineToken(int clientId, string phoneNumber, SessionTokenType sessionTokenType, int primaryClientId, string primaryMSISDN)
        {
            SessionToken token = SessionToken.FormToken(sessionTokenType
                , clientId
                , phoneNumber
                , _config.SessionToken.LifetimeMinutes
                , primaryClientId
                , primaryMSISDN);

            token.Token = await GenerateSecondaryLineTokenString(sessionTokenType, token.Expires, clientId, primaryClientId, primaryMSISDN, phoneNumber);

            // On failure the transaction is rolled back and the original exception is rethrown;
            // the using block disposes the session either way.
            using (TransactionSession session = new TransactionSession(_services))
            {
                UnitOfWork uow = session.UnitOfWork;

                uow.Begin(System.Data.IsolationLevel.ReadCommitted);
                try
                {
                    SessionToken result = await uow.SessionTokenRepository.Add(token);
                    uow.Commit();

                    return result;
                }
                catch (Exception ex)
                {
                    uow.Rollback();

                    throw;
                }
            }
        }

        /// <summary>
        /// For client types, the token string is built before the transaction opens. Building it
        /// reads the client through EncodeUserId, so a missing client throws User.NotFound before
        /// anything is written.
        /// </summary>
        public async Task<SessionToken> GenerateToken(int clientId, string phoneNumber, SessionTokenType sessionTokenType)
        {
            SessionToken token = SessionToken.FormToken(sessionTokenType, clientId, phoneNumber,  _config.SessionToken.LifetimeMinutes);
            token.Token = await GenerateTokenString(sessionTokenType, token.Expires, clientId);
            using (TransactionSession session = new TransactionSession(_services))
            {
                UnitOfWork uow = session.UnitOfWork;

                uow.Begin(System.Data.IsolationLevel.ReadCommitted);
                try
                {
                    // When multi-session is disabled, the client's existing tokens are deleted in
                    // the same unit as the insert. A failed insert rolls the deletion back too,
                    // leaving the old sessions in place.
                    if (!_config.General.IsMultiSessionForSameUserEnabled)
                        await LogoutClient(clientId, uow);

                    SessionToken result = await uow.SessionTokenRepository.Add(token);
                    uow.Commit();
           
                    return result;
                }
                catch (Exception ex)
                {
                    uow.Rollback();
                 
                    throw;
                }
            }
        }    

        /// <summary>
        /// Guest tokens have no client or phone and are not persisted. There is no await, so the
        /// task completes synchronously; GenerateGuestTokenWeb works the same way.
        /// </summary>
        public async Task<SessionToken> GenerateGuestTokenMobile()
        {
            SessionToken token = SessionToken.FormToken(SessionTokenType.GuestMobile, null, null, _config.SessionToken.LifetimeMinutes);
            token.Token = GenerateGuestTokenString(SessionTokenType.GuestMobile, token.Expires);

            return token;
        }

        public async Task<SessionToken> GenerateGuestTokenWeb()
        {
            SessionToken token = SessionToken.FormToken(SessionTokenType.GuestWeb, null, null, _config.SessionToken.LifetimeMinutes);
            token.Token = GenerateGuestTokenString(SessionTokenType.GuestWeb, token.Expires);

            return token;
        }

        /// <summary>
        /// Admin tokens encode the plain user id and are added without a transaction. No earlier
        /// admin tokens are removed.
        /// </summary>
        public async Task<SessionToken> GenerateAdminToken(int userId)
        {
            SessionToken token = SessionToken.FormAdminToken(userId, _config.SessionToken.LifetimeMinutes);
            token.Token = await GenerateTokenString(SessionTokenType.Admin, token.Expires, userId);
          
            return await _sessionTokenRepository.Add(token);
        }

        public async Task<SessionToken> GenerateApiKeyToken(int userId)
        {
            SessionToken token = await PrepareApiKeyToken(userId);
     
            return await _sessionTokenRepository.Add(token);
        }

        /// <summary>
        /// The client's earlier game tokens are deleted in the same transaction as the insert, so a
        /// new game session replaces the older ones.
        /// </summary>
        public async Task<SessionToken> GenerateGameSessionToken(int gameConfigId, int clientId)
        {
            SessionToken token = SessionToken.FormGameSessionToken(clientId, gameConfigId, _config.SessionToken.LifetimeMinutes);
            token.Token = GenerateGameSessionTokenString(token.Expires, clientId, gameConfigId);

            using (TransactionSession session = new TransactionSession(_services))
            {
                UnitOfWork uow = session.UnitOfWork;

                uow.Begin(System.Data.IsolationLevel.ReadCommitted);
                try
                {
                    await DropGameSessions(clientId, uow);
                    SessionToken result = await uow.SessionTokenRepository.Add(token);
                    uow.Commit();
                    return result;
                }
                catch (Exception ex)
                {
                    uow.Rollback();

                    throw;
                }
            }
        }

        public async Task DeleteGameTokens(int clientId)
        {
            await _sessionTokenRepository.DeleteGameTokens(clientId);
        }

        /// <summary>
        /// Passes gameConfigId to narrow the deletion to one game's tokens.
        /// </summary>
        public async Task DeleteGameToken(int clientId, int gameConfigId)
        {
            await _sessionTokenRepository.DeleteGameTokens(clientId, gameConfigId);
        }

        private async Task<SessionToken> PrepareApiKeyToken(int userId)
        {
            // Builds the token directly instead of through a SessionToken factory. Started and
            // Expires each read the clock separately.
            DateTime expiryDate = DateTime.UtcNow.AddMinutes(_config.SessionToken.LifetimeMinutes);
            SessionToken token = new SessionToken 
            { 
                Expires         = expiryDate,
                Started         = DateTime.UtcNow,
                Token           = await GenerateTokenString(SessionTokenType.ApiKey, expiryDate, userId),
                TokenType       = SessionTokenType.ApiKey,
                UserId          = userId
            };

            return token;
        }

        private async Task<string> GenerateTokenString(SessionTokenType type, DateTime expireDate, int userId, string phoneNumber = "")
        {
            // The random prefix is ByteCount bytes. Base32 uses 5 bits per character, so 20 bytes
            // become 32 characters.
            byte[] randomMultipliers = _services.GetRngService().Bytes(_config.SessionToken.ByteCount);
            string tokenString = Base32Encoding.Standard.GetString(randomMultipliers);
            // BitConverter writes the int's 4 bytes in machine byte order, which ParseUserType
            // must decode the same way.
            string typeEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes((int)type));
            string userIdEncoded;
            // Admin and API-key tokens hold the plain 4-byte id. Other types use EncodeUserId,
            // which needs an existing client row.
            if (type == SessionTokenType.Admin || type == SessionTokenType.ApiKey)
                userIdEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes(userId));
            else
                userIdEncoded = await EncodeUserId(userId);
            // Expiry is stored as an 8-byte unsigned Unix timestamp.
            string dateTimeEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes(expireDate.ToUInt64UnixTimeStamp()));
            // The phone number is encoded as UTF-16 bytes. The default empty phone gives an empty
            // field, but the dot is still written, so the count stays at four.
            string phoneEncoded = Base32Encoding.Standard.GetString(Encoding.Unicode.GetBytes(phoneNumber));
            // Field order is random.type.expiry.user.phone; ParseUserType reads index 1 and
            // ParseUserId reads index 3.
            return tokenString + "." + typeEncoded + "."+ dateTimeEncoded + "." + userIdEncoded+"."+ phoneEncoded;
        }

        private async Task<string> GenerateSecondaryLineTokenString(SessionTokenType type, DateTime expireDate, int userId, int primaryClientId, string primaryMsisdn, string phoneNumber = "")
        {
            // Appends the primary client id and the primary number to a standard token, which
            // gives the six-dot form.
            string tokenStrig = await GenerateTokenString(type, expireDate, userId, phoneNumber);
            string primaryClientIdEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes(primaryClientId));
            string primaryMsisdnEncoded = Base32Encoding.Standard.GetString(Encoding.Unicode.GetBytes(primaryMsisdn));
            return tokenStrig + "." + primaryClientIdEncoded + "." + primaryMsisdnEncoded;
        }

        /// <summary>
        /// Same positions as a standard token, but the user id is always the plain 4-byte form and
        /// the fifth field is gameConfigId instead of a phone.
        /// </summary>
        private string GenerateGameSessionTokenString(DateTime expireDate, int userId, int gameConfigId)
        {
            byte[] randomMultipliers = _services.GetRngService().Bytes(_config.SessionToken.ByteCount);
            string tokenString = Base32Encoding.Standard.GetString(randomMultipliers);
            string typeEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes((int)SessionTokenType.GameSession));
            string dateTimeEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes(expireDate.ToUInt64UnixTimeStamp()));
            string userIdEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes(userId));
            string gameConfigIdEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes(gameConfigId));
            return tokenString + "." + typeEncoded + "." + dateTimeEncoded + "." + userIdEncoded + "." + gameConfigIdEncoded;
        }
        private string GenerateGuestTokenString(SessionTokenType type, DateTime expireDate)
        {
            byte[] randomMultipliers = _services.GetRngService().Bytes(_config.SessionToken.ByteCount);
            string tokenString = Base32Encoding.Standard.GetString(randomMultipliers);
            string typeEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes((int)type));
            string dateTimeEncoded = Base32Encoding.Standard.GetString(BitConverter.GetBytes(expireDate.ToUInt64UnixTimeStamp()));
            // GetBytes(true) is a single byte, so field 3 of a guest token is this flag rather
            // than a user id.
            string isGuest = Base32Encoding.Standard.GetString(BitConverter.GetBytes(true));
            return tokenString + "." + typeEncoded + "." + dateTimeEncoded +"."+ isGuest;
        }

        public int ParseUserId(string tokenString)
        {
            // Reads the first four decoded bytes of field 3. For EncodeUserId output those four
            // bytes are the id. A guest token's one-byte flag is too short, and ToInt32 throws on
            // it.
            return BitConverter.ToInt32(Base32Encoding.Standard.ToBytes(tokenString.Split('.')[3]));
        }

        public SessionTokenType ParseUserType(string tokenString)
        {
            // Type sits at index 1 in every token kind, so this works for all of them.
            return (SessionTokenType)BitConverter.ToInt32(Base32Encoding.Standard.ToBytes(tokenString.Split('.')[1]));
        }

        private ISessionTokenRepository GetSessionTokenRepository(IUnitOfWork uow)
        {
            return uow == null ? _sessionTokenRepository : uow.SessionTokenRepository;
        }

        /// <summary>
        /// Produces 20 bytes: the 4-byte id followed by the client's Guid bytes. That encodes as 32
        /// Base32 characters.
        /// </summary>
        private async Task<string> EncodeUserId(int userId)
        {
            byte[] userIdBytes = BitConverter.GetBytes(userId);
            Guid userGuid = await GetUserGuidById(userId);
            byte[] userGuidBytes = userGuid.ToByteArray();
            // This overwrites the first four Guid bytes with the id, so those Guid bytes never
            // reach the token, and the id appears twice.
            Array.Copy(userIdBytes, userGuidBytes, userIdBytes.Length);

            // The buffer is 4 + 16 = 20 bytes: the id first, then the modified Guid array.
            byte[] userData = new byte[userIdBytes.Length + userGuidBytes.Length];

            // Copy the bytes of the userId into the userData array
            Array.Copy(userIdBytes, userData, userIdBytes.Length);

            // Add the GUID bytes to the userData array
            Array.Copy(userGuidBytes, 0, userData, userIdBytes.Length, userGuidBytes.Length);

            // Convert the userData array to an encoded string
            string encodedString = Base32Encoding.Standard.GetString(userData);
            return encodedString;
        }

        private async Task<Guid> GetUserGuidById(int userId)
        {
            // A missing client raises User.NotFound, which stops token creation before any write.
            Client client = await _clientRepository.Get(userId) ?? throw new KSAException(KSAExceptionCode.User.NotFound);
            return client.Guid;
        }
    }
}
