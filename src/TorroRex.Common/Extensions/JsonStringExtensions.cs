/*
 * Deserialize reads a JSON array of strings, giving null for null or empty text; IsValidJSON
 * reports whether text parses as any JSON value.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace TorroRex.Common.Extensions
{
    public static class JsonStringExtensions
    {
        public static List<string> Deserialize(this string json)
        {
            // Whitespace-only or non-array text throws JsonException.
            return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize<List<string>>(json);
        }

        public static bool IsValidJSON(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }
            try
            {
                using (JsonDocument.Parse(json))
                {
                    return true;
                }
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }
}
