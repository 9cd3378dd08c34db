namespace ZenvoTro.Util.Text
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the string with <paramref name="suffix"/> at its end, added if it is not there yet.
        /// </summary>
        public static string EnsureEndsWith(this string s, string suffix)
        {
            // EndsWith(string) compares with the current culture; a null suffix throws.
            return s.EndsWith(suffix) ? s : s + suffix;
        }
    }
}
