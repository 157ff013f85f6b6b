using System;

namespace TorroRex.Common.Extensions
{
    public static class ObjectExtensions
    {
        // Applies the changes to the object and answers it, for chaining.
        public static T Set<T>(this T value, Action<T> change)
        {
            change(value);
            return value;
        }
    }
}
