/*
 * Parses a comma-separated list of key or key="value" pairs into a dictionary. It walks the string
 * with one position index that each Read helper advances past what it consumed. Parsing stops at
 * the first token that is not a key, or at a pair not followed by a comma, and keeps the pairs
 * read so far. Null input gives an empty dictionary.
 */
using System.Collections.Generic;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// This class provides the capability to parse an "RFC 2617" compatible challenge to extract its parameters
    /// It only provides a naive support of the spec as we don't really need it to be compliant with all its clauses (like parameter value tokenization)
    /// </summary>
    internal static class ChallengeParameterParser
    {
        public static IReadOnlyDictionary<string, string> Parse(string parameter)
        {
            var parameters = new Dictionary<string, string>();
            if (parameter != null)
            {

                int idx = 0;
                while (idx < parameter.Length)
                {
                    // Keys are runs of letters, digits and underscores. An empty key means the
                    // input is finished or malformed, so the loop ends.
                    string key = ReadKey(parameter, ref idx);
                    if (string.IsNullOrEmpty(key))
                        break;

                    ReadWhitespace(parameter, ref idx);

                    // A key without "=" is stored with a null value.
                    string value = null;
                    if (ReadChar(parameter, ref idx, '='))
                    {
                        ReadWhitespace(parameter, ref idx);
                        value = ReadString(parameter, ref idx);
                    }

                    // Dictionary.Add throws ArgumentException on a repeated key, e.g. realm="a",
                    // realm="b".
                    parameters.Add(key, value);
                    ReadWhitespace(parameter, ref idx);

                    // Example: for realm="x", nonce="y" the comma after "x" is consumed and the
                    // loop reads nonce. After "y" no comma follows, so the loop stops with two
                    // entries.
                    if (!ReadChar(parameter, ref idx, ','))
                        break;
                    ReadWhitespace(parameter, ref idx);
                }
            }
            return parameters;
        }

        private static string ReadKey(string input, ref int position)
        {
            return ReadWhile(input, ref position, c => char.IsLetterOrDigit(c) || c == '_');
        }

        /// <summary>
        /// The character at the current position is taken as the opening quote and skipped without
        /// being checked. If no closing quote follows, the method returns null and leaves the
        /// position where it was.
        /// </summary>
        private static string ReadString(string input, ref int position)
        {
            // Example: for "abc", x at position 0, reading starts at 1 and stops at the quote at
            // index 4. The position then becomes 5, just past the closing quote.
            int old = position + 1;
            string val = ReadWhile(input, ref old, c => c != '\"');
            if (old >= input.Length)
                return null;
            old++;
            position = old;
            return val;
        }

        private static string ReadWhitespace(string input, ref int position)
        {
            return ReadWhile(input, ref position, char.IsWhiteSpace);
        }

        private static bool ReadChar(string input, ref int position, char expected)
        {
            if (position >= input.Length)
                return false;
            if (input[position] != expected)
                return false;
            position++;
            return true;
        }

        /// <summary>
        /// Advances the position past every leading character that matches and returns them. If the
        /// first character fails, it returns an empty string and leaves the position unchanged.
        /// </summary>
        private static string ReadWhile(string input, ref int position, System.Func<char, bool> predicate)
        {
            int start = position;
            int index = start;
            while (index < input.Length && predicate(input[index]))
                index++;
            position = index;
            return input.Substring(start, index - start);
        }
    }
}
