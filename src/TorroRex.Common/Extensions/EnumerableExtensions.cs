using System;
using System.Collections.Generic;

namespace TorroRex.Common.Extensions
{
    public static class EnumerableExtensions
    {
        // Applies the step only when the condition holds (a filter that depends on an optional parameter).
        public static IEnumerable<T> If<T>(this IEnumerable<T> source, bool condition, Func<IEnumerable<T>, IEnumerable<T>> step)
        {
            return condition ? step(source) : source;
        }
    }
}
