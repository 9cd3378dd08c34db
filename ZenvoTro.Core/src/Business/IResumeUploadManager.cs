using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Upload state is looked up by resumeKey; the hash check runs against localData, while
    /// GetUploadInfoWithoutVerifyingHashAsync skips it.
    /// </summary>
    public interface IResumeUploadManager
    {
        /// <summary>
        /// Even if UploadResumeHash exhausted, if the itemId is there, that means the file was just uploaded (we just can't compare the hash yet), then we wait until we reach the end of the upload (we got a notification when the file is not lock by "upload service")
        /// If by chance we are currently uploading in another thread, we need to wait until we are done
        /// </summary>
        /// <param name="resumeKey"></param>
        /// <param name="maxRetryWhenStillUploading"></param>
        /// <returns></returns>
        Task<UploadResumeInfo> GetUploadInfoAsync(string resumeKey, Stream localData, int maxRetryWhenStillUploading = ResumeUploadManagerConstants.DefaultMaxRetryWhenStillUploading, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns the upload information without calculating the hash to followup the upload in thanks to itemId and offset.
        /// </summary>
        /// <param name="resumeKey"></param>
        /// <returns></returns>
        Task<UploadResumeInfo> GetUploadInfoWithoutVerifyingHashAsync(string resumeKey, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// uploadStarted records whether sending to itemId has already begun.
        /// </summary>
        Task InitializeUploadInfoAsync(string resumeKey, string itemId, bool uploadStarted);

        Task<bool> IsUploadInfoInitializedAsync(string resumeKey);

        Task RemoveUploadInfoAsync(string resumeKey);
    }

    public static class ResumeUploadManagerConstants
    {
        /// <summary>
        /// Default bound on how many times GetUploadInfoAsync retries while the same upload is
        /// still running elsewhere.
        /// </summary>
        public const int DefaultMaxRetryWhenStillUploading = 200;

    }
}
