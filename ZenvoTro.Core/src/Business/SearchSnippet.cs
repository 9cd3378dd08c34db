/*
 * Holds a search snippet: a title and a list of content strings.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Business
{
    public class SearchSnippet
    {
        public string Title { get; set; }
        public IReadOnlyList<string> Content { get; set; }
    }
}
