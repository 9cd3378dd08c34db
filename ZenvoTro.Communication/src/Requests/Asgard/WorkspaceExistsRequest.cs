/*
 * Sends a GET of ws/{Workspace} on PublicAuth with no typed result; Workspace fills only the path.
 */
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests.Asgard
{
    [HttpRequest("GET", "PublicAuth", "ws/{Workspace}")]
    internal class WorkspaceExistsRequest: IRequest
    {
        [JsonIgnore]
        public string Workspace { get; set; }
    }
}
