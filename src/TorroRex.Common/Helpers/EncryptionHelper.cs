using System;
using System.Text;

namespace TorroRex.Common.Helpers
{
    public static class EncryptionHelper
    {
        // The activation token is a JWT: its payload (the middle part, base64url) is the token data as JSON.
        public static string DecodeActivationToken(string token)
        {
            var payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(payload));
        }
    }
}
