// Stand-in for the Wiry.Base32 library (not served by any registry here): the standard RFC 4648 alphabet,
// handed on to the served SimpleBase package.
namespace Wiry.Base32
{
    public class Base32Encoding
    {
        public static Base32Encoding Standard { get; } = new Base32Encoding();

        public string GetString(byte[] data)
        {
            return SimpleBase.Base32.Rfc4648.Encode(data, true);
        }

        public byte[] ToBytes(string encoded)
        {
            return SimpleBase.Base32.Rfc4648.Decode(encoded);
        }
    }
}
