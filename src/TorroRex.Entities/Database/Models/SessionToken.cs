/*
 * Models a stored session token and offers three factories, one for each kind of token. Each
 * factory sets Started and Expires from separate UtcNow reads, with Expires lifetimeMinutes later.
 * Each factory leaves Token and Id unset. FormToken serves a client with a chosen token type,
 * optionally on behalf of a primary client. FormAdminToken sets only a user id, and
 * FormGameSessionToken ties a client to a game configuration.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class SessionToken
    {
        public int Id { get; set; }
        public string Token { get; set; }
        public SessionTokenType TokenType { get; set; }
        public int? UserId { get; set; }
        public int? ClientId { get; set; }
        public string PhoneNumber { get; set; }
        public int? PrimaryClientId { get; set; }
        public string PrimaryMSISDN { get; set; }
        public int? GameConfigurationId { get; set; }
        public DateTime Started { get; set; }
        public DateTime Expires { get; set; }

        /// <summary>
        /// For example, a lifetime of 30 at 10:00 UTC gives Started 10:00 and Expires 10:30. Zero
        /// gives a token that expires as it starts, and a negative lifetime gives one that has
        /// already expired. ClientId may be null here.
        /// </summary>
        public static SessionToken FormToken(SessionTokenType type, int? clientId, string phoneNumber, int lifetimeMinutes, int? primaryClientId = null, string primaryMSISDN = null)
        {
            return new SessionToken
            {
                TokenType = type,
                ClientId = clientId,
                PhoneNumber = phoneNumber,
                PrimaryClientId = primaryClientId,
                PrimaryMSISDN = primaryMSISDN,
                Started = DateTime.UtcNow,
                Expires = DateTime.UtcNow.AddMinutes(lifetimeMinutes)
            };
        }

        /// <summary>
        /// The user id is the only identity set, so ClientId, PhoneNumber and the primary client
        /// fields stay null.
        /// </summary>
        public static SessionToken FormAdminToken(int userId, int lifetimeMinutes)
        {
            return new SessionToken
            {
                TokenType = SessionTokenType.Admin,
                UserId = userId,
                Started = DateTime.UtcNow,
                Expires = DateTime.UtcNow.AddMinutes(lifetimeMinutes)
            };
        }

        /// <summary>
        /// Unlike FormToken, this factory needs a client id, and it leaves PhoneNumber null.
        /// </summary>
        public static SessionToken FormGameSessionToken(int clientId, int gameConfigurationId, int lifetimeMinutes)
        {
            return new SessionToken
            {
                TokenType = SessionTokenType.GameSession,
                ClientId = clientId,
                GameConfigurationId = gameConfigurationId,
                Started = DateTime.UtcNow,
                Expires = DateTime.UtcNow.AddMinutes(lifetimeMinutes)
            };
        }
    }
}
