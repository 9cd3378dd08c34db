using System.Linq;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Reads the parameters of a query string.
    /// </summary>
    public interface IQueryStringParser
    {
        /// <summary>
        /// A lookup lets one name carry several values, as in "a=1&amp;a=2".
        /// </summary>
        ILookup<string, string> Parse(string queryString);
    }
}
