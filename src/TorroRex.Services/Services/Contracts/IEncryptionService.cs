/*
 * Provides string-to-string encryption: a keyed AesGCMEncrypt, keyless Encrypt and Decrypt, and an
 * EncryptGCM whose three named outputs match DecryptGCM's parameters.
 */
using System.Security.Cryptography;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEncryptionService
    {
        string AesGCMEncrypt(string text , string key);
        string Encrypt(string clearText);
        string Decrypt(string cipherText);

        string DecryptGCM(string httpBody, string iv, string authTag);
        (string httpBody, string iv, string authTag) EncryptGCM(string plaintext);
    }
}
