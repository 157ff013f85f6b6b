/*
 * Compares objects by a caller-supplied key with object.Equals; nulls equal only each other, and
 * null objects or keys hash to 0, so equal keys hash alike.
 */
using System;
using System.Collections.Generic;

namespace TorroRex.Common.Comparers
{
    public class CustomEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, object> _key;

        public CustomEqualityComparer(Func<T, object> key)
        {
            _key = key;
        }

        public bool Equals(T x, T y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }
            return Equals(_key(x), _key(y));
        }

        public int GetHashCode(T obj)
        {
            return obj == null ? 0 : _key(obj)?.GetHashCode() ?? 0;
        }
    }
}
