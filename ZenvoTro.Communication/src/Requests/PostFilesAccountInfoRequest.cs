/*
 * Sends a GET of configurations on postfiles with allowedSharingTypes=true and a configurations
 * value built from Configurations, and reads a PostFilesAccountDTO.
 */
using ZenvoTro.Communication.DTO;
using ZenvoTro.Core.Business;
using Newtonsoft.Json;
using System.Net.Http;
using NString;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/configurations?allowedSharingTypes=true&configurations={Configurations}")]
    internal class PostFilesAccountInfoRequest : IRequest<PostFilesAccountDTO>
    {
        /// <summary>
        /// ConfigurationSections is not a string, so the named converter supplies its text for the
        /// template.
        /// </summary>
        [JsonIgnore]
        [StringTemplateValueConverter(typeof(ConfigurationSectionsStringTemplateConverter))]
        public ConfigurationSections Configurations { get; set; }
    }
}
