/*
 * Provides three symmetric encryption schemes for strings. AesGCMEncrypt, EncryptGCM and
 * DecryptGCM use BouncyCastle AES-GCM with a 12-byte nonce and a 128-bit tag, and the two
 * encrypting methods draw a fresh random nonce on each call. AesGCMEncrypt takes its key from the
 * caller and packs nonce, ciphertext and tag into one Base64 string. The EncryptGCM/DecryptGCM
 * pair picks a configured key by environment and carries body, nonce and tag as three separate
 * strings. Encrypt and Decrypt are inverses built on .NET Aes, with key and IV derived from the
 * configured password and salt.
 */
using TorroRex.Common.Extensions;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace TorroRex.Services.Services
{
    public class EncryptionService : BaseService, IEncryptionService
    {
        /// <summary>
        /// Length in bytes of the GCM authentication tag, matching the 128 bits passed to
        /// AeadParameters. Encrypt and Decrypt also use it as the 16-byte AES IV length.
        /// </summary>
        private const int TAG_LENGTH = 16;
        private const int IV_LENGTH = 12;

        public EncryptionService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// The output layout is nonce, then ciphertext, then tag. Example: a 5-byte plaintext gives
        /// 21 bytes of ciphertext plus tag, 33 bytes once the nonce is prepended, and a
        /// 44-character Base64 string. The UTF-8 bytes of the key string must number 16, 24 or 32,
        /// or the engine rejects the key on Init.
        /// </summary>
        public string AesGCMEncrypt(string text, string key)
        {
            var b_iv = new byte[IV_LENGTH];
            var rg = RandomNumberGenerator.Create();
            rg.GetBytes(b_iv);

            var b_plaintext = Encoding.UTF8.GetBytes(text);
            var b_key = Encoding.UTF8.GetBytes(key);

            var outBytes = new byte[b_plaintext.Length + TAG_LENGTH];
            var cipher = new GcmBlockCipher(new AesEngine());
            var parameters = new AeadParameters(new KeyParameter(b_key), 128, b_iv);

            cipher.Init(true, parameters);
            var len = cipher.ProcessBytes(b_plaintext, 0, b_plaintext.Length, outBytes, 0);
            cipher.DoFinal(outBytes, len);

            var cipherText = new byte[outBytes.Length + IV_LENGTH];
            Buffer.BlockCopy(b_iv, 0, cipherText, 0, IV_LENGTH);
            Buffer.BlockCopy(outBytes, 0, cipherText, IV_LENGTH, outBytes.Length);
            return Convert.ToBase64String(cipherText);
        }

        public string Encrypt(string clearText)
        {
            // Text is encoded as UTF-16, and Decrypt decodes with the same encoding.
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                // Key and IV both come from the configured password and salt. The same input
                // therefore always yields the same output, and Decrypt can rebuild both without a
                // stored IV.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(_config.Encryption.Key, Encoding.UTF8.GetBytes(_config.Encryption.Salt));
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(TAG_LENGTH);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Aes.Create defaults to CBC with PKCS7 padding. A 3-character string is 6
                        // UTF-16 bytes, which is padded to one 16-byte block and gives 24 Base64
                        // characters.
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        public string Decrypt(string cipherText)
        {
            // HACK: Asp.net does this odd thing where it unescape the '+' as ' ' 
            cipherText = cipherText.Replace(" ", "+");

            // The space-to-plus repair has to run before Base64 decoding, which would otherwise
            // throw FormatException on the spaces.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(_config.Encryption.Key, Encoding.UTF8.GetBytes(_config.Encryption.Salt));
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(TAG_LENGTH);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }

        /// <summary>
        /// The outBytes buffer holds the ciphertext followed by the tag, and the two are split
        /// apart. A 10-byte message gives 26 bytes: the first 10 are returned as the body and the
        /// last 16 as the tag, each passed through ToHexString together with the nonce.
        /// </summary>
        public (string httpBody, string iv, string authTag) EncryptGCM(string plaintext)
        {
            // Any Environment value other than "Staging" selects the production key.
            var key = (_config.General.Environment == "Staging" ? _config.Encryption.HyperPayKey : _config.Encryption.HyperPayKeyProd).ToByteArray();
            var iv = GetRandomIV();

            var message = Encoding.UTF8.GetBytes(plaintext);

            var outBytes = new byte[message.Length + TAG_LENGTH];
            var cipher = new GcmBlockCipher(new AesEngine());
            var parameters = new AeadParameters(new KeyParameter(key), 128, iv);

            cipher.Init(true, parameters);
            var len = cipher.ProcessBytes(message, 0, message.Length, outBytes, 0);
            cipher.DoFinal(outBytes, len);

            var cipherText = new byte[message.Length];
            var tag = new byte[TAG_LENGTH];
            Buffer.BlockCopy(outBytes, 0, cipherText, 0, message.Length);
            Buffer.BlockCopy(outBytes, message.Length, tag, 0, TAG_LENGTH);
            return new(cipherText.ToHexString(), iv.ToHexString(), tag.ToHexString());
        }

        public string DecryptGCM(string httpBody, string iv, string authTag)
        {
            var key = (_config.General.Environment == "Staging" ? _config.Encryption.HyperPayKey : _config.Encryption.HyperPayKeyProd).ToByteArray();
            var tag = authTag.ToByteArray();

            
            //Concatenating the ciphertext with the auth tag
            var cipherText = httpBody.ToByteArray().Concat(tag).ToArray();
            var cipher = new GcmBlockCipher(new AesEngine());
            var parameters = new AeadParameters(new KeyParameter(key), 128, iv.ToByteArray());
            cipher.Init(false, parameters);

            // On decryption GetOutputSize excludes the tag, so the buffer fits the plaintext
            // exactly. DoFinal throws InvalidCipherTextException when the tag does not match the
            // key, nonce and ciphertext.
            var result = new byte[cipher.GetOutputSize(cipherText.Length)];
            var len = cipher.ProcessBytes(cipherText, 0, cipherText.Length, result, 0);
            cipher.DoFinal(result, len);

            return Encoding.UTF8.GetString(result);
        }

        /// <summary>
        /// Draws from the cryptographic random generator, so every EncryptGCM call gets a new
        /// nonce.
        /// </summary>
        private static byte[] GetRandomIV()
        {
            var iv = new byte[IV_LENGTH];
            var rg = RandomNumberGenerator.Create();
            rg.GetBytes(iv);
            return iv;
        }
    }
}
