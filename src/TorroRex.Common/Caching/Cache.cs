using Microsoft.Extensions.Caching.Memory;

namespace TorroRex.Common.Caching
{
    // The program's memory cache, for code that clears keys without a service at hand; the start sets it.
    public static class Cache
    {
        public static IMemoryCache Memory { get; set; }

        public static void Remove(string key)
        {
            Memory?.Remove(key);
        }
    }
}
