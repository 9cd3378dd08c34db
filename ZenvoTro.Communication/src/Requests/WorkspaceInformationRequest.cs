using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    /// <summary>
    /// Request to check if a workspace exists and to download some informations
    /// about the workspace.
    /// </summary>
    [HttpRequest("GET", "postfiles", "workspaces/{Name}")]
    [HttpHeader("Accept", "application/vnd.raltezo.api.basic+json")]
    internal class WorkspaceInformationRequest : IRequest<WorkspaceDTO>
    {
        /// <summary>
        /// Fills {Name}, and the Accept header asks for the basic vendor JSON form.
        /// </summary>
        [JsonIgnore]
        public string Name { get; set; }
    }
}
