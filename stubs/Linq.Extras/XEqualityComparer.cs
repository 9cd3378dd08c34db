// Stand-in for the Linq.Extras package, which no registry here serves: a comparer by key.
using System;
using System.Collections.Generic;

namespace Linq.Extras
{
    public static class XEqualityComparer
    {
        /// <summary>
        /// Creates a comparer that compares items by the key <paramref name="keySelector"/> gives.
        /// </summary>
        public static IEqualityComparer<T> By<T, TKey>(Func<T, TKey> keySelector, IEqualityComparer<TKey> keyComparer = null)
        {
            return new ByKeyComparer<T, TKey>(keySelector, keyComparer ?? EqualityComparer<TKey>.Default);
        }

        private class ByKeyComparer<T, TKey> : IEqualityComparer<T>
        {
            private readonly Func<T, TKey> _keySelector;
            private readonly IEqualityComparer<TKey> _keyComparer;

            public ByKeyComparer(Func<T, TKey> keySelector, IEqualityComparer<TKey> keyComparer)
            {
                _keySelector = keySelector;
                _keyComparer = keyComparer;
            }

            public bool Equals(T x, T y)
            {
                return _keyComparer.Equals(_keySelector(x), _keySelector(y));
            }

            public int GetHashCode(T obj)
            {
                TKey key = _keySelector(obj);
                return key == null ? 0 : _keyComparer.GetHashCode(key);
            }
        }
    }
}
