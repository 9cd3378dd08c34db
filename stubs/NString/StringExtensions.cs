// Stand-in for the NString package: the string extensions the project calls.
using System.Text.RegularExpressions;

namespace NString
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// Tells whether the string matches a pattern where <c>*</c> stands for any run of characters and <c>?</c> for one.
        /// </summary>
        public static bool MatchesWildcard(this string s, string pattern, bool caseSensitive = true)
        {
            if (s == null || pattern == null)
            {
                return false;
            }

            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            var options = RegexOptions.Singleline | (caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
            return Regex.IsMatch(s, regex, options);
        }
    }
}
