/*
 * Hands out cryptographically random byte arrays of a requested length, filled by the
 * RNGCryptoServiceProvider resolved from the service provider.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class RngService : BaseService, IRngService
    {
        private readonly RNGCryptoServiceProvider _rng;

        public RngService(IServiceProvider services) : base(services)
        {
            _rng = services.GetRngCrypto();
        }

        public byte[] Bytes(int size)
        {
            // A size of 0 yields an empty array, and a negative size throws OverflowException
            // here.
            var bytes = new byte[size];

            _rng.GetBytes(bytes);

            return bytes;
        }
    }
}
