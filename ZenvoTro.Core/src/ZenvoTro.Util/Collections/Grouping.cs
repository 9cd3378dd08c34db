using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZenvoTro.Util.Collections
{
    /// <summary>
    /// A key with its elements.
    /// </summary>
    public class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
    {
        /// <summary>
        /// Kept as given, not copied: each enumeration runs the sequence again, so a lazy query is
        /// evaluated anew every time.
        /// </summary>
        private readonly IEnumerable<TElement> _elements;

        public Grouping(TKey key, IEnumerable<TElement> elements)
        {
            Key = key;
            _elements = elements;
        }

        public TKey Key { get; }

        public IEnumerator<TElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
