/*
 * Parses a URL query string with HttpUtility.ParseQueryString and exposes the result as a
 * read-only ILookup. It wraps the NameValueCollection in a private adapter instead of copying it,
 * so a repeated key becomes one grouping with several values.
 */
using ZenvoTro.Core.Communication;
using ZenvoTro.Util.Collections;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace ZenvoTro.Communication
{
    public class QueryStringParser : IQueryStringParser
    {
        public ILookup<string, string> Parse(string queryString)
        {
            return new NameValueCollectionLookupAdapter(HttpUtility.ParseQueryString(queryString));
        }

        private class NameValueCollectionLookupAdapter : ILookup<string, string>
        {
            private readonly NameValueCollection _nameValueCollection;

            public NameValueCollectionLookupAdapter(NameValueCollection nameValueCollection)
            {
                _nameValueCollection = nameValueCollection;
            }

            /// <summary>
            /// Keys whose GetValues returns null are skipped, so enumeration can yield fewer
            /// groupings than Count reports.
            /// </summary>
            public IEnumerator<IGrouping<string, string>> GetEnumerator()
            {
                foreach (string key in _nameValueCollection.Keys)
                {
                    string[] values = _nameValueCollection.GetValues(key);

                    if (values != null)
                    {
                        yield return new Grouping<string, string>(key, values);
                    }
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// Returns true only when the key has a non-null value array.
            /// </summary>
            public bool Contains(string key)
            {
                return _nameValueCollection.GetValues(key) != null;
            }

            public int Count => _nameValueCollection.Count;

            /// <summary>
            /// A missing key gives an empty sequence rather than null, following the ILookup
            /// indexer convention.
            /// </summary>
            public IEnumerable<string> this[string key]
            {
                get
                {
                    return _nameValueCollection.GetValues(key) ?? Enumerable.Empty<string>();
                }
            }
        }
    }
}
