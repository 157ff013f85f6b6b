/*
 * Copies a SessionToken's token string and expiry. The constructor sets only Token and Expires, so
 * Id keeps its default unless it is set afterwards.
 */
using System;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.GamingModels
{
    public class TokenModel
    {
        public int Id { get; set; }
        public string Token { get; set; }
        public DateTime Expires { get; set; }

        public TokenModel(SessionToken token)
        {
            Token = token.Token;
            Expires = token.Expires;
        }
    }
}
