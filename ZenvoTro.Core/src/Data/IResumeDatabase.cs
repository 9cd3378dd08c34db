using ZenvoTro.Core.Business;

namespace ZenvoTro.Core.Data
{
    /// <summary>
    /// The database of transfer resumption info.
    /// </summary>
    public interface IResumeDatabase
    {
        /// <summary>
        /// Gives the resumption info of downloads, stored by key.
        /// </summary>
        IResumptionInfoRepository<DownloadInfo> DownloadInfo { get; }
    }
}
