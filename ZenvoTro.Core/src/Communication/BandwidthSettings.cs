/*
 * Plain settings holder with flags saying whether upload and download are limited, plus each limit
 * value.
 */
namespace ZenvoTro.Core.Communication
{
    public class BandwidthSettings
    {
        public bool IsUploadLimited { get; set; }
        public bool IsDownloadLimited { get; set; }

        public int UploadLimit { get; set; }
        public int DownloadLimit { get; set; }
    }
}
