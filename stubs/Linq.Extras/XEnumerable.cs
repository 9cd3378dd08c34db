// Stand-in for the Linq.Extras package: the enumerable extension the project calls.
using System.Collections.Generic;
using System.Linq;

namespace Linq.Extras
{
    public static class XEnumerable
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
