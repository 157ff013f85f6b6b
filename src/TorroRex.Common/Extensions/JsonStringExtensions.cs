using System.Collections.Generic;
using System.Text.Json;

namespace TorroRex.Common.Extensions
{
    public static class JsonStringExtensions
    {
        public static List<string> Deserialize(this string json)
        {
            return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize<List<string>>(json);
        }
    }
}
