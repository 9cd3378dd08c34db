/*
 * Immutable progress snapshot for a share transfer: amount transferred and total, the name of the
 * current transfer, and a count of files with the index of the current one. A default instance
 * holds zeros and a null name.
 */
namespace ZenvoTro.Core.Business.Sharing
{
    public struct ShareTransferProgress
    {
        private readonly long _transferred;
        private readonly long _total;
        private readonly string _currentTransfer;
        private readonly long _count;
        private readonly long _fileIndex;

        /// <summary>
        /// Values are stored as given with no range checks, so a ratio such as transferred / total
        /// needs a guard when total is 0.
        /// </summary>
        public ShareTransferProgress(long transferred, long total, string currentTransfer, long count, long fileIndex)
        {
            _transferred = transferred;
            _total = total;
            _currentTransfer = currentTransfer;
            _count = count;
            _fileIndex = fileIndex;
        }

        public long Transferred => _transferred;

        public long Total => _total;

        public string CurrentTransfer => _currentTransfer;

        public long Count => _count;

        public long FileIndex => _fileIndex;
    }
}
