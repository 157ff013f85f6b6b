/*
 * Appends a plain extension as given, or a dot and the lower-cased format name: "photo" with Png
 * gives "photo.png".
 */
using System.Drawing.Imaging;

namespace TorroRex.Common.Extensions
{
    public static class FileExtensions
    {
        public static string AppendTo(this string extension, string path)
        {
            return path + extension;
        }

        public static string AppendTo(this ImageFormat format, string path)
        {
            return path + "." + format.ToString().ToLowerInvariant();
        }
    }
}
