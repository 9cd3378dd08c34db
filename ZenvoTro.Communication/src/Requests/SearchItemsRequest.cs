/*
 * Sends a GET of search results on postfiles whose five query placeholders come from the
 * properties. A dedicated Accept media type is set, and the results read as SearchItemResultDTO
 * entries.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using System.Net.Http;
using NString;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/search/items?q={Query}&in={In}&folderId={FolderId}&after={After}&before={Before}")]
    [HttpHeader("Accept", "application/vnd.raltezo.api.search+json")]
    internal class SearchItemsRequest : IRequest<CollectionDTO<SearchItemResultDTO>>
    {
        [JsonIgnore]
        public string Query { get; set; }

        [JsonIgnore]
        public string FolderId { get; set; }

        /// <summary>
        /// In is a SearchProperties value, so it gets its own template converter rather than plain
        /// text.
        /// </summary>
        [JsonIgnore]
        [StringTemplateValueConverter(typeof(SearchPropertiesStringTemplateConverter))]
        public SearchProperties In { get; set; }

        /// <summary>
        /// After and Before are plain strings, so any date formatting is up to the caller.
        /// </summary>
        [JsonIgnore]
        public string After { get; set; }

        [JsonIgnore]
        public string Before { get; set; }
    }
}
