using System.Security.Cryptography;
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

        // A keyed hash of the value (HMAC-SHA256 under the AES-GCM key), in Base64, as the BSS keeps ID numbers.
        public static string ComputeAesGcmHash(string value, string key)
        {
            using HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty));
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)));
        }

        // The hash kept with a picked number: who picked it, which number and its tier.
        public static string PickedNumberHash(int clientId, Guid clientGuid, string msisdn, string numberTier)
        {
            using SHA256 sha = SHA256.Create();
            return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes($"{clientId}|{clientGuid}|{msisdn}|{numberTier}")));
        }

        public static bool ComparePickedNumberData(string hashValue, int clientId, Guid clientGuid, string msisdn, string numberTier)
        {
            return hashValue != null && hashValue == PickedNumberHash(clientId, clientGuid, msisdn, numberTier);
        }
    }
}
