using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Describes a Link header value.
    /// </summary>
    /// <example>
    /// A Link header value is composed of a URL between angle brackets, followed by parameters such as 'rel='
    /// A Link header syntax looks something like this:
    /// <code>
    /// Link: <https://www.example.com>; rel="index"; title="middle", <https://previous.example>; rel="previous"; title="first"
    /// </code>
    /// </example>
    internal class LinkHeaderValue
    {
        public LinkHeaderValue(string url)
        {
            Url = url;
            Parameters = new List<NameValueHeaderValue>();
        }

        public string Url { get; set; }
        public IList<NameValueHeaderValue> Parameters { get; set; }

        public string Relation => GetParamValue("rel");
        public string Title => GetParamValue("title");
        public string Type => GetParamValue("type");

        /// <summary>
        /// Takes the first parameter whose name matches exactly, including case. Surrounding double
        /// quotes are removed, so rel="index" gives index. Returns null when the parameter is
        /// absent.
        /// </summary>
        private string GetParamValue(string name)
        {
            NameValueHeaderValue param =
                Parameters.FirstOrDefault(p => p.Name == name);
            if (param == null)
                return null;
            return param.Value.Trim(new[] { '"' });
        }

        /// <summary>
        /// Parsing is lazy, so a FormatException for a bad entry surfaces only when enumeration
        /// reaches that entry.
        /// </summary>
        public static IEnumerable<LinkHeaderValue> ParseLinks(string headerValue)
        {
            foreach (string linkString in headerValue.Split(','))
            {
                string[] segments = linkString.Split(';');
                string url = segments[0].Trim();
                if (!url.StartsWith("<") || !url.EndsWith(">"))
                {
                    throw new FormatException("Invalid Link header format");
                }
                var link = new LinkHeaderValue(url.Trim(new[] { '<', '>' }));
                for (int i = 1; i < segments.Length; i++)
                {
                    // A malformed parameter makes NameValueHeaderValue.Parse throw a
                    // FormatException.
                    NameValueHeaderValue param =
                        NameValueHeaderValue.Parse(segments[i]);
                    link.Parameters.Add(param);
                }
                yield return link;
            }
        }
    }
}
