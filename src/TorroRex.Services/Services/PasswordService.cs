/*
 * Hashes passwords with SHA-256 over the UTF-8 password bytes followed by the GUID's bytes, and
 * returns Base64. Validation rebuilds the same input, hashes it, and compares the result with the
 * decoded stored hash.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TorroRex.Common;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class PasswordService : BaseService,IPasswordService
    {

        public PasswordService(IServiceProvider services) : base(services)
        {
        }

        public string HashPassword( string password, Guid guid)
        {

            var GUIDByteArray = guid.ToByteArray();
            // The order must match ValidatePassword: password first, then GUID.
            var passwordbyteArray = Encoding.UTF8.GetBytes(password).Concat(GUIDByteArray).ToArray();
            var sha256 = new SHA256Managed();
            var hashBytes = sha256.ComputeHash(passwordbyteArray);
            var hashString = Convert.ToBase64String(hashBytes);
            return hashString ?? "";
        }

        public bool ValidatePassword(string password, Guid guid, string correctHash)
        {

            var GUIDByteArray = guid.ToByteArray();

            var passwordbyteArray = Encoding.UTF8.GetBytes(password)
                .Concat(GUIDByteArray)
                .ToArray();

            // Convert.FromBase64String throws FormatException on invalid input.
            var correctHashbyteArray = Convert.FromBase64String(correctHash);
            var sha256 = new SHA256Managed();
            var hashBytes = sha256.ComputeHash(passwordbyteArray);
           return  SlowEquals(correctHashbyteArray, hashBytes);
        }
        private static bool SlowEquals(byte[] a, byte[] b)
		{
			// Different lengths leave diff nonzero: 32 ^ 31 = 63. The loop still checks every
			// shared byte without stopping at the first mismatch.
			uint diff = (uint)a.Length ^ (uint) b.Length;
			for (int i = 0; i < a.Length && i < b.Length; i++)
				diff |= (uint) a[i] ^ (uint) b[i];
			return diff == 0;
		}




	}
}
