/*
 * Declares a cookie store that hands out a copy of its cookies and is changed by adding, updating,
 * removing or clearing them; each change accepts a sequence or an array.
 */
using System.Collections.Generic;
using System.Net;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Holds the cookies a client received.
    /// </summary>
    public interface ICookieStore
    {
        IReadOnlyCollection<Cookie> GetCopy();

        void AddOrUpdate(IEnumerable<Cookie> cookies);

        void AddOrUpdate(params Cookie[] cookies);

        void Remove(IEnumerable<Cookie> cookies);

        void Remove(params Cookie[] cookies);

        void Clear();
    }
}
