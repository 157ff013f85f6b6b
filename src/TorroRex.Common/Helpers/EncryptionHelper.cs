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

        // An ID number as the BSS returns it: Base64 of a 12-byte nonce, the AES-GCM cipher text and its 16-byte tag, under the key;
        // the clear text is cut to the ID's length.
        public static string Decode(string value, string key, int length)
        {
            var bytes = Convert.FromBase64String(value);
            var nonce = bytes.AsSpan(0, 12);
            var tag = bytes.AsSpan(bytes.Length - 16, 16);
            var cipher = bytes.AsSpan(12, bytes.Length - 28);
            var plain = new byte[cipher.Length];
            using (var aes = new AesGcm(Encoding.UTF8.GetBytes(key), 16))
            {
                aes.Decrypt(nonce, cipher, tag, plain);
            }
            var text = Encoding.UTF8.GetString(plain);
            return text.Length > length ? text.Substring(0, length) : text;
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
