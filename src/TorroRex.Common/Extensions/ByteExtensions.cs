/*
 * Hex round trip: bytes give upper-case hex with no separators; parsing takes either case and
 * throws on odd length.
 */
using System;

namespace TorroRex.Common.Extensions
{
    public static class ByteExtensions
    {
        public static string ToHexString(this byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }

        public static byte[] ToByteArray(this string hex)
        {
            return Convert.FromHexString(hex);
        }
    }
}
