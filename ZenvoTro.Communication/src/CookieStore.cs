/*
 * Keeps a set of cookies in which a cookie with the same name, path and domain replaces the
 * earlier one. Every read and write locks on the set. GetCopy returns a snapshot list, so callers
 * can enumerate it without holding the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Linq.Extras;

namespace ZenvoTro.Communication
{
    public class CookieStore : ICookieStore
    {
        private readonly HashSet<Cookie> _cookies;

        public CookieStore()
        {
            // Cookies are compared on their name and domain (case-insensitive) and their path, but not on their value
            var cookieComparer = XEqualityComparer.By<Cookie, Tuple<string, string, string>>(c => new Tuple<string, string, string>(c.Name.ToLower(), c.Path, c.Domain.ToLower()), null);
            _cookies = new HashSet<Cookie>(cookieComparer);
        }

        public IReadOnlyCollection<Cookie> GetCopy()
        {
            lock (_cookies)
                return _cookies.ToList();
        }

        public void AddOrUpdate(IEnumerable<Cookie> cookies)
        {
            lock (_cookies)
            {
                foreach (var cookie in cookies)
                {
                    // HashSet.Add keeps an existing equal element and ignores the new one.
                    // Removing first is what lets a cookie with a new value or expiry replace the
                    // stored one.
                    _cookies.Remove(cookie); // Force update
                    _cookies.Add(cookie);
                }
            }
        }

        /// <summary>
        /// The cast selects the IEnumerable overload, so this params overload does not call itself.
        /// </summary>
        public void AddOrUpdate(params Cookie[] cookies)
        {
            AddOrUpdate((IEnumerable<Cookie>)cookies);
        }

        public void Remove(IEnumerable<Cookie> cookies)
        {
            lock (_cookies)
            {
                foreach (var cook in cookies)
                {
                    // Matching uses only name, path and domain, so the value of the cookie passed
                    // in does not matter.
                    _cookies.Remove(cook);
                }
            }
        }

        public void Remove(params Cookie[] cookies)
        {
            Remove((IEnumerable<Cookie>)cookies);
        }

        public void Clear()
        {
            lock (_cookies)
            {
                _cookies.Clear();
            }
        }
    }
}
