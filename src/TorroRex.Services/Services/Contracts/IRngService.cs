/*
 * Declares one synchronous member that returns a byte array of the requested size.
 */
using System.Security.Cryptography;

namespace TorroRex.Services.Services.Contracts
{
    public interface IRngService
    {
        byte[] Bytes(int size);
    }
}
