/*
 * Two outcomes of preparing a download: data is ready to fetch, or nothing remains.
 */
using System.Net.Http;

namespace ZenvoTro.Communication.CommunicationServices
{
    public enum DownloadResponseStatus
    {
        ReadyToDownload,
        DownloadAlreadyComplete
    }
}
