using System;
using System.Security.Cryptography;
using System.Text;

namespace TorroRex.Common.Helpers
{
    public static class EncryptionHelper
    {
        // A keyed hash of the value (HMAC-SHA256 under the AES-GCM key), in Base64, as the BSS keeps ID numbers.
        public static string ComputeAesGcmHash(string value, string key)
        {
            using HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty));
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)));
        }
    }
}
