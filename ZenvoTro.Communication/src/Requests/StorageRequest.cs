/*
 * Sends a GET of configurations on postfiles with storage=true and reads a StorageAccountDTO.
 */
using ZenvoTro.Communication.DTO;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/configurations?storage=true")]
    internal class StorageRequest : IRequest<StorageAccountDTO>
    {
    }
}
